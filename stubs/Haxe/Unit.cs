// Stand-in for haxe.unit: TestCase with setup/tearDown and the asserts, TestRunner that runs
// every public parameterless method whose name starts with "test", and prints a report the way
// haxe.unit does (a dot per passed test, F per failure, E per error, then the failures).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using haxe.lang;

namespace haxe.unit
{
    public class TestStatus : HxObject
    {
        public bool done;
        public bool success;
        public string error;
        public string method;
        public string classname;
        public object posInfos;
        public string backtrace;
    }

    /// <summary>Thrown by a failed assert; the runner catches it and keeps the test's status.</summary>
    public class TestFailure : Exception
    {
        public readonly TestStatus status;

        public TestFailure(TestStatus status) : base(status.error)
        {
            this.status = status;
        }
    }

    public class TestCase : HxObject
    {
        public TestStatus currentTest;

        public virtual void setup()
        {
        }

        public virtual void tearDown()
        {
        }

        public virtual void assertTrue(bool b, object c)
        {
            currentTest.done = true;
            if (!b)
            {
                Fail("expected true but was false", c);
            }
        }

        public virtual void assertFalse(bool b, object c)
        {
            currentTest.done = true;
            if (b)
            {
                Fail("expected false but was true", c);
            }
        }

        public virtual void assertEquals<T>(T expected, T actual, object c)
        {
            currentTest.done = true;
            if (!Runtime.eq(expected, actual))
            {
                Fail("expected '" + Runtime.toString(expected) + "' but was '" + Runtime.toString(actual) + "'", c);
            }
        }

        private void Fail(string error, object c)
        {
            currentTest.success = false;
            currentTest.error = error;
            currentTest.posInfos = c;
            throw new TestFailure(currentTest);
        }
    }

    public class TestResult : HxObject
    {
        public List<TestStatus> m_tests = new List<TestStatus>();
        public bool success = true;

        public void add(TestStatus t)
        {
            m_tests.Add(t);
            if (!t.success)
            {
                success = false;
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            int failures = 0;
            foreach (TestStatus t in m_tests)
            {
                if (t.success)
                {
                    continue;
                }
                failures++;
                sb.Append("* ").Append(t.classname).Append("::").Append(t.method).Append("()\n");
                sb.Append("ERR: ");
                if (t.posInfos != null)
                {
                    sb.Append(Runtime.toString(Runtime.getField(t.posInfos, "fileName", 1648581351, false))).Append(':')
                      .Append(Runtime.toInt(Runtime.getField(t.posInfos, "lineNumber", 1981972957, false))).Append('(')
                      .Append(Runtime.toString(Runtime.getField(t.posInfos, "className", 1547539107, false))).Append('.')
                      .Append(Runtime.toString(Runtime.getField(t.posInfos, "methodName", 302979532, false))).Append(") - ");
                }
                sb.Append(t.error).Append('\n');
                if (t.backtrace != null)
                {
                    sb.Append(t.backtrace).Append('\n');
                }
            }
            sb.Append('\n').Append(success ? "OK " : "FAILED ").Append(m_tests.Count).Append(" tests, ")
              .Append(failures).Append(" failed, ").Append(m_tests.Count - failures).Append(" success\n");
            return sb.ToString();
        }
    }

    public class TestRunner : HxObject
    {
        /// <summary>Where the report goes; replaceable, as in haxe.unit.</summary>
        public static Action<object> print = v => Console.Write(Runtime.toString(v));

        public TestResult result = new TestResult();
        private readonly List<TestCase> _cases = new List<TestCase>();

        public void add(TestCase c)
        {
            _cases.Add(c);
        }

        public bool run()
        {
            result = new TestResult();
            foreach (TestCase c in _cases)
            {
                RunCase(c);
            }
            print(result.ToString());
            return result.success;
        }

        private void RunCase(TestCase t)
        {
            string className = t.GetType().FullName;
            print("Class: " + className + " ");
            foreach (MethodInfo m in t.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!m.Name.StartsWith("test", StringComparison.Ordinal) || m.GetParameters().Length != 0)
                {
                    continue;
                }
                TestStatus status = new TestStatus { classname = className, method = m.Name, success = true };
                t.currentTest = status;
                t.setup();
                try
                {
                    object test = Runtime.getField(t, m.Name, FieldLookup.hash(m.Name), true);
                    ((Function)test).__hx_invokeDynamic(new haxe.root.Array());
                    print(status.done ? "." : "W");
                    if (!status.done)
                    {
                        status.success = false;
                        // haxe.unit records this error as "(warning) no assert", and this stub
                        // leaves out the prefix.
                        status.error = "no assert";
                    }
                }
                catch (TestFailure)
                {
                    print("F");
                    // haxe.unit stores the exception's call stack as the backtrace of a failed
                    // assert, but this stub clears it, so the report lists no stack for failures.
                    status.backtrace = null;
                }
                catch (Exception e)
                {
                    print("E");
                    status.success = false;
                    // haxe.unit builds this message from Std.string of the exception, and this
                    // stub uses only its Message.
                    status.error = "exception thrown : " + e.Message;
                    status.backtrace = e.StackTrace;
                }
                result.add(status);
                t.tearDown();
            }
            print("\n");
        }
    }
}

/*
 * Message-bus event carrying a login failure's result value and error code.
 */
using Zaltanix.Messaging;

namespace zaltanix.kernel
{
    public struct LoginErrorEvent : IMessageBusEvent
    {
        public int result;
        public int errorCode;

        public LoginErrorEvent(int newResult, int newErrorCode) : this()
        {
            result = newResult;
            errorCode = newErrorCode;
        }
    }
}

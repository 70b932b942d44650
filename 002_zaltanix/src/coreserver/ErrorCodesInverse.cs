using System.Reflection;

namespace zaltanix
{
    /// <summary>
    /// The name of an error code, as written in ErrorCodes.
    /// </summary>
    public static class ErrorCodesInverse
    {
        public static string GetStringFromCode(int code, string defaultValue)
        {
            foreach (FieldInfo field in typeof(ErrorCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.IsLiteral && (int)field.GetRawConstantValue() == code)
                    return field.Name;
            }
            return defaultValue;
        }
    }
}

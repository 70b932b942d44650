// Stands in for the Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes): plain values, no obscuring.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredString
    {
        private string _value;

        public static implicit operator ObscuredString(string value) { return new ObscuredString { _value = value }; }

        public static implicit operator string(ObscuredString value) { return value._value; }

        public override string ToString() { return _value; }
    }
}

/*
 * Gives the Haxe runtime's dynamic field access to the one errorCode field. Each getter and setter
 * override checks the hash against one constant and handles errorCode itself; any other hash goes
 * to HxObject. The float setter truncates, the object setter converts through Runtime.toInt, and
 * the field list adds errorCode before the base's names.
 */
namespace zaltanix.records
{
    /// <summary>
    /// Record of the last operation a Haxe rules controller ran; errorCode says how it ended.
    /// </summary>
    public class OperationRecord : haxe.lang.HxObject
    {
        public int errorCode;

        /// <summary>
        /// Haxe empty constructor: it skips initialisation.
        /// </summary>
        public OperationRecord(haxe.lang.EmptyObject empty)
        {
        }

        public OperationRecord()
        {
        }

        public override double __hx_setField_f(string @field, int hash, double value, bool handleProperties)
        {
            // A value such as 2.9 is stored as 2 by the cast, yet the setter returns 2.9, not the
            // stored int.
            if (hash == 1747791125)
            {
                this.errorCode = (int)value;
                return value;
            }
            return base.__hx_setField_f(@field, hash, value, handleProperties);
        }

        public override object __hx_setField(string @field, int hash, object value, bool handleProperties)
        {
            if (hash == 1747791125)
            {
                this.errorCode = haxe.lang.Runtime.toInt(value);
                return value;
            }
            return base.__hx_setField(@field, hash, value, handleProperties);
        }

        public override object __hx_getField(string @field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
        {
            // The int is boxed for the object getter; the float getter widens it to double.
            if (hash == 1747791125)
            {
                return this.errorCode;
            }
            return base.__hx_getField(@field, hash, throwErrors, isCheck, handleProperties);
        }

        public override double __hx_getField_f(string @field, int hash, bool throwErrors, bool handleProperties)
        {
            if (hash == 1747791125)
            {
                return this.errorCode;
            }
            return base.__hx_getField_f(@field, hash, throwErrors, handleProperties);
        }

        public override void __hx_getFields(haxe.root.Array baseArr)
        {
            baseArr.push("errorCode");
            base.__hx_getFields(baseArr);
        }
    }
}

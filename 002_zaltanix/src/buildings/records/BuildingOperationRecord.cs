/*
 * Holds the result of one building operation: a building data id, a template id, resources and
 * amounts arrays, and an xp value, on top of the OperationRecord base. The __hx_ methods give the
 * Haxe runtime access to these five fields by name hash. Each method matches the hash it receives
 * against the fields declared here and passes any other hash, with its arguments unchanged, to the
 * base class, so inherited fields stay reachable through the same calls.
 */
using zaltanix.records;

namespace zaltanix.buildings.records
{
    public class BuildingOperationRecord : OperationRecord
    {
        public string buildingDataId;

        public string buildingTemplateId;

        public haxe.root.Array resources;

        public haxe.root.Array amounts;

        public int xp;

        /// <summary>
        /// The empty-object route builds the base the same way and skips the static setup below, so
        /// resources and amounts stay null until something sets them.
        /// </summary>
        public BuildingOperationRecord(haxe.lang.EmptyObject empty) : base(haxe.lang.EmptyObject.EMPTY)
        {
        }

        public BuildingOperationRecord()
        {
            __hx_ctor_zaltanix_buildings_records_BuildingOperationRecord(this);
        }

        /// <summary>
        /// Only the parameterless constructor calls this, so a new record starts with two empty
        /// arrays rather than nulls.
        /// </summary>
        public static void __hx_ctor_zaltanix_buildings_records_BuildingOperationRecord(BuildingOperationRecord record)
        {
            record.resources = new haxe.root.Array();
            record.amounts = new haxe.root.Array();
        }

        /// <summary>
        /// xp is the only numeric field here, so any other hash goes to the base. The cast to int
        /// truncates toward zero: 12.9 is stored as 12, yet 12.9 is returned.
        /// </summary>
        public override double __hx_setField_f(string @field, int hash, double value, bool handleProperties)
        {
            if (hash == 26872)
            {
                this.xp = (int)value;
                return value;
            }
            return base.__hx_setField_f(@field, hash, value, handleProperties);
        }

        public override object __hx_setField(string @field, int hash, object value, bool handleProperties)
        {
            // Each case returns the value as passed, not as converted. The two array cases cast
            // directly, so a non-null value of another type throws InvalidCastException.
            switch (hash)
            {
                case 26872:
                    this.xp = haxe.lang.Runtime.toInt(value);
                    return value;
                case 229411739:
                    this.amounts = (haxe.root.Array)value;
                    return value;
                case 967890917:
                    this.resources = (haxe.root.Array)value;
                    return value;
                case 1693329993:
                    this.buildingTemplateId = haxe.lang.Runtime.toString(value);
                    return value;
                case 78682681:
                    this.buildingDataId = haxe.lang.Runtime.toString(value);
                    return value;
            }
            return base.__hx_setField(@field, hash, value, handleProperties);
        }

        public override object __hx_getField(string @field, int hash, bool throwErrors, bool isCheck, bool handleProperties)
        {
            switch (hash)
            {
                case 26872:
                    return this.xp;
                case 229411739:
                    return this.amounts;
                case 967890917:
                    return this.resources;
                case 1693329993:
                    return this.buildingTemplateId;
                case 78682681:
                    return this.buildingDataId;
            }
            return base.__hx_getField(@field, hash, throwErrors, isCheck, handleProperties);
        }

        public override double __hx_getField_f(string @field, int hash, bool throwErrors, bool handleProperties)
        {
            if (hash == 26872)
            {
                return this.xp;
            }
            return base.__hx_getField_f(@field, hash, throwErrors, handleProperties);
        }

        /// <summary>
        /// This class's five names are pushed before the base's, so subclass fields come first in
        /// the list.
        /// </summary>
        public override void __hx_getFields(haxe.root.Array baseArr)
        {
            baseArr.push("xp");
            baseArr.push("amounts");
            baseArr.push("resources");
            baseArr.push("buildingTemplateId");
            baseArr.push("buildingDataId");
            base.__hx_getFields(baseArr);
        }
    }
}

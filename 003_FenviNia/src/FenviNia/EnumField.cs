using System;

namespace FenviNia {
    using System.Windows.Forms;

    abstract internal class EnumField : FieldBase {
		private Type enumType;
        protected EnumField(QuerySchema schema, string name, int position, Type _strenum_type) {
            schema.AddColumn(this, name, default(ColumnType), position);
			enumType = _strenum_type;
        }

		protected RegistryEntry GetEnumValue(RecordRow row) {
			return RegistryEntry.FindEntry(enumType, (string) GetValue(row));
		}
    }
}

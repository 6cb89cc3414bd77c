/*
 * A field whose varchar column value is turned into a RegistryEntry of the given type by looking
 * up the stored key.
 */
using System;

namespace FenviNia {
    using System.Windows.Forms;

    abstract internal class EnumField : FieldBase {
		private Type enumType;
        protected EnumField(QuerySchema schema, string name, int length, Type enumType) {
            schema.AddColumn(this, name, ColumnType.Varchar, length);
			this.enumType = enumType;
        }

		/// <summary>
		/// A stored value that is not a string fails the cast.
		/// </summary>
		protected RegistryEntry GetEnumValue(RecordRow row) {
			return RegistryEntry.FindEntry(enumType, (string) GetValue(row));
		}
    }
}

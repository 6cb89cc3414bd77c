/*
 * A column definition that also holds each row's value in a dictionary keyed by RecordRow.
 * Configure adds the field to a schema's column list and sets its name, type, length and scale.
 */
namespace FenviNia {
    using System.Collections.Generic;
    using System.Windows.Forms;
    abstract internal class FieldBase {

        internal string Name;

        internal ColumnType Category;

        internal int Length;

        internal int Scale;
        /// <summary>
        /// Dictionary.Add throws when the row already has a value, so call RemoveValue before
        /// setting it again.
        /// </summary>
        public void SetValue(RecordRow row, object value) {
            this.values.Add(row, value);
        }
        public void RemoveValue(RecordRow row) {
            this.values.Remove(row);
        }
        public object GetValue(RecordRow row) {
            return this.GetValue(row, false);
        }

        /// <summary>
        /// A row with no stored value throws KeyNotFoundException. When refresh is true on a
        /// DeleteAfterRead row, CompleteRead runs after the value has been read.
        /// </summary>
        public object GetValue(RecordRow row, bool refresh) {
            object obj = this.values[row];
            if (row.DeleteAfterRead) {
                if (refresh) {
                    row.CompleteRead();
                }
            }
            return obj;
        }

        private Dictionary<RecordRow, object> values = new Dictionary<RecordRow, object>();

        public FieldBase() {
        }

        public FieldBase Configure(QuerySchema schema, string name, ColumnType category, int length, int scale) {
            schema.Columns.Add(this);
            this.Name = name;
            this.Category = category;
            this.Length = length;
            this.Scale = scale;
            return this;
        }

    }
}

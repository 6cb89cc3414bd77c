/*
 * Defines five controls that implement ControlTranslator: a rounded button, a panel, a rounded
 * label, a rounded combo box and a check box. Each exposes a designer-editable StringCollection
 * TextTranslated and an isList flag, which is true only for the combo box. RoundedComboBox places
 * a ControlBorder in its parent. TranslationHelper picks Spanish or English text from the static
 * Mode. NorletiaCur is a custom marshaler that writes decimals as scaled 64-bit integers into one
 * native buffer per thread, which ReleaseThreadPointer frees.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using Peltenor;
using System.Drawing;
using System.Runtime.InteropServices;
using Norletia;

namespace Peltenor
{
    /// <summary>
    /// A RoundedButton that carries translation strings for ControlTranslator.
    /// </summary>
    class TranslatedRoundedBox : ElreMex.RoundedButton, ControlTranslator
    {
        /// <summary>
        /// The string-collection editor lets the designer edit the items, and Content serialization
        /// writes those items into the designer code rather than replacing the collection.
        /// </summary>
        [EditorAttribute("System.Windows.Forms.Design.StringCollectionEditor, System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public System.Collections.Specialized.StringCollection TextTranslated
        {
            get
            {
                return _textTranslated;
            }
        }

        public bool isList
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Created per instance with a get-only property, so the designer and callers fill this
        /// same collection.
        /// </summary>
        System.Collections.Specialized.StringCollection _textTranslated = new System.Collections.Specialized.StringCollection();
    }

    class TranslatedPanel : System.Windows.Forms.Panel, ControlTranslator
    {
        [EditorAttribute("System.Windows.Forms.Design.StringCollectionEditor, System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public System.Collections.Specialized.StringCollection TextTranslated
        {
            get
            {
                return _textTranslated;
            }
        }

        public bool isList
        {
            get
            {
                return false;
            }
        }
        System.Collections.Specialized.StringCollection _textTranslated = new System.Collections.Specialized.StringCollection();
    }

    class TranslatedRoundedPanel : ElreMex.RoundedLabel, ControlTranslator
    {
        [EditorAttribute("System.Windows.Forms.Design.StringCollectionEditor, System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public System.Collections.Specialized.StringCollection TextTranslated
        {
            get
            {
                return _textTranslated;
            }
        }

        public bool isList
        {
            get
            {
                return false;
            }
        }
        System.Collections.Specialized.StringCollection _textTranslated = new System.Collections.Specialized.StringCollection();
    }

    /// <summary>
    /// The only translated control whose isList is true.
    /// </summary>
    class TranslatedListComboBox : ElreMex.RoundedComboBox, ControlTranslator
    {
        [System.ComponentModel.EditorAttribute("System.Windows.Forms.Design.StringCollectionEditor, System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public System.Collections.Specialized.StringCollection TextTranslated
        {
            get
            {
                return _textTranslated;
            }
        }

        public bool isList
        {
            get
            {
                return true;
            }
        }
        System.Collections.Specialized.StringCollection _textTranslated = new System.Collections.Specialized.StringCollection();
    }

    class TranslatedCheckBox : System.Windows.Forms.CheckBox, ControlTranslator
    {
        [EditorAttribute("System.Windows.Forms.Design.StringCollectionEditor, System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public System.Collections.Specialized.StringCollection TextTranslated
        {
            get
            {
                return _textTranslated;
            }
        }

        public bool isList
        {
            get
            {
                return false;
            }
        }
        System.Collections.Specialized.StringCollection _textTranslated = new System.Collections.Specialized.StringCollection();
    }
}

namespace ElreMex
{
    internal class RoundedComboBox : System.Windows.Forms.ComboBox
    {
        /// <summary>
        /// One border per combo box, created with the control and added to whichever parent it
        /// gets.
        /// </summary>
        private ControlBorder cmbPanel = new ControlBorder();
        /// <summary>
        /// Black text on a white background until a caller changes them.
        /// </summary>
        public RoundedComboBox()
        {
            FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BackColor = System.Drawing.Color.White;
            this.ForeColor = System.Drawing.Color.Black;
            this.ParentChanged += new EventHandler(RoundedComboBox_ParentChanged);
        }

        void RoundedComboBox_ParentChanged(object sender, EventArgs e)
        {
            if (this.Parent == null) return;
            // The border takes the parent's background colour at the moment of the parent change.
            cmbPanel.BackColor = this.Parent.BackColor;
            // In WinForms, adding the panel to a new parent's Controls removes it from its
            // previous parent.
            this.Parent.Controls.Add(cmbPanel);
            // TargetControl is set after the panel is in the parent's collection, so the border is tied
            // to the combo box within that parent.
            cmbPanel.TargetControl = this;
        }
    }
}

namespace Peltenor
{
    internal static class TranslationHelper
    {
        /// <summary>
        /// Static and shared by all callers; SelectText reads it on each call.
        /// </summary>
        internal static int Mode;
        internal static void ApplyLayout(System.Windows.Forms.Control.ControlCollection controls)
        {
            // Forwards with SameForm false.
            ApplyLayout(controls, false);
        }

        internal static void ApplyLayout(System.Windows.Forms.Control.ControlCollection controls, bool SameForm)
        {
        }

        /// <summary>
        /// Mode 0 picks the Spanish text and 1 the English text; any other value, including UnsetMode
        /// (-1), yields an empty string.
        /// </summary>
        internal static string SelectText(string spanish, string english)
        {
            if (Mode == 0)
            {
                return spanish;
            }

            if (Mode == 1)
            {
                return english;
            }

            return "";
        }

        internal static int UnsetMode = -1;
    }
}

namespace Norletia
{
    /// <summary>
    /// Converts a managed decimal to a native 64-bit integer scaled by 10,000, the OLE CURRENCY
    /// layout. Only the managed-to-native direction produces a value.
    /// </summary>
    internal class NorletiaCur : System.Runtime.InteropServices.ICustomMarshaler
    {
        /// <summary>
        /// One 8-byte native buffer per managed thread, reused for every call on that thread; the
        /// dictionary is locked, as threads add and remove their buffers concurrently.
        /// </summary>
        private static Dictionary<int, IntPtr> pointers = new Dictionary<int, IntPtr>();
        /// <summary>
        /// Lazily created singleton returned by GetInstance.
        /// </summary>
        private static NorletiaCur self;

        /// <summary>
        /// Both clean-up hooks do nothing; the per-thread buffer is freed only by
        /// ReleaseThreadPointer.
        /// </summary>
        public void CleanUpManagedData(Object ManagedObj)
        {
        }

        public void CleanUpNativeData(IntPtr pNativeData)
        {
        }

        public int GetNativeDataSize()
        {
            return -1;
        }

        public IntPtr MarshalManagedToNative(Object ManagedObj)
        {

            // 12.3456 becomes 123456, and extra digits are cut toward zero (1.23456 gives 12345).
            // A value too large for long throws OverflowException.
            long managedCur = (long)((decimal)ManagedObj * 10000);
            // The buffer is keyed by managed thread ID, so each thread reuses its own 8 bytes.
            int tid = System.Threading.Thread.CurrentThread.ManagedThreadId;
            lock (pointers)
            {
                if (!pointers.ContainsKey(tid))
                {
                    // Allocated on the thread's first call and kept until ReleaseThreadPointer
                    // runs on that thread.
                    pointers.Add(tid, Marshal.AllocHGlobal(8));
                }
                Marshal.WriteInt64(pointers[tid], managedCur);
                // The same pointer is returned on every call from a thread, so a second marshal on
                // that thread overwrites the value the first one wrote.
                return pointers[tid];
            }
        }

        public Object MarshalNativeToManaged(IntPtr pNativeData)
        {
            return null;
        }

        /// <summary>
        /// The cookie is ignored; every caller gets the one shared instance.
        /// </summary>
        public static System.Runtime.InteropServices.ICustomMarshaler GetInstance(string cookie)
        {
            if (self == null)
            {
                self = new NorletiaCur();
            }
            return self;
        }

        /// <summary>
        /// Must run on the thread that marshaled, since it looks up the current thread's ID. Remove
        /// does nothing when that thread has no entry. It also calls ConfigForm.ResetLicense in
        /// every case.
        /// </summary>
        public static void ReleaseThreadPointer()
        {
            int tid = System.Threading.Thread.CurrentThread.ManagedThreadId;
            IntPtr pointer;
            lock (pointers)
            {
                if (pointers.TryGetValue(tid, out pointer)) Marshal.FreeHGlobal(pointer);
                pointers.Remove(tid);
            }
            ConfigForm.ResetLicense();
        }
    }

    internal class NativeLibraries
    {
        internal const string DebugLibraryName = "Debug.dll";
    }
}

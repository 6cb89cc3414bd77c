/*
 * Declares a read-only StringCollection TextTranslated and a read-only isList flag.
 */
using System.Collections.Specialized;

namespace Peltenor
{
    interface ControlTranslator
    {
        StringCollection TextTranslated { get; }

        bool isList { get; }
    }
}

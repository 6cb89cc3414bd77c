/*
 * Contract for a translated control: it exposes its translated strings and a flag named isList.
 */
using System.Collections.Specialized;

namespace Peltenor
{
	internal interface ControlTranslator
	{
		// Properties
		StringCollection TextTranslated { get; }
		bool isList { get; }
	}
}

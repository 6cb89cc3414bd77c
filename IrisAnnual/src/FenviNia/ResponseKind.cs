/*
 * Outcome levels of a response; Success is first, so it is the default value.
 */
namespace FenviNia {
    internal enum ResponseKind {
        
        Success,
        
        Warning,
        
        Failure,
    }
}

/*
 * States an activation can be in; Pending is first, so it is the default value, 0.
 */
namespace FenviNia {
    internal enum ActivationState {
        
        Pending,
        
        Active,
        
        Suspended,
        
        Expired,
    }
}

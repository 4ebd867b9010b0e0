/*
 * Declares one parameterless Init method for types that need explicit set-up.
 */
namespace Assets.Code
{
    using UnityEngine;
    
    public interface IControlInit
    {
        void Init();
    }
}

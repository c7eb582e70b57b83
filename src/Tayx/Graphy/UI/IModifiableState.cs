/*
 * Contract for Graphy UI modules that accept a new GraphyManager.ModuleState.
 */
using UnityEngine;

namespace Tayx.Graphy.UI
{
    public interface IModifiableState {        
        void SetState(GraphyManager.ModuleState newState);
    }
}

using System;
using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>
    /// Loads an entity's asset by name and spawns it over the network; both answer through a
    /// callback once done.
    /// </summary>
    public interface IGameObjectCreationService
    {
        void GetEntity(string name, Action<GameObject> onLoaded);

        void NetCreate(GameObject loadedObject, Action<GameObject> onCreated);
    }
}

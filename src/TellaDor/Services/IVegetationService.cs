using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>
    /// The vegetation renderer: it draws the vegetation for the cameras it holds.
    /// </summary>
    public interface IVegetationService
    {
        void AddCamera(Camera camera);
        void RemoveCamera(Camera camera);
    }
}

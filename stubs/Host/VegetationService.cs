// Stand-in for the vegetation renderer (third-party vegetation system): it keeps the cameras it
// renders the vegetation for.
using System.Collections.Generic;
using TellaDor.Services;
using UnityEngine;

namespace Host
{
    public class VegetationService : IVegetationService
    {
        public List<Camera> Cameras { get; } = new List<Camera>();

        public void AddCamera(Camera camera)
        {
            if (!Cameras.Contains(camera))
            {
                Cameras.Add(camera);
            }
        }

        public void RemoveCamera(Camera camera)
        {
            Cameras.Remove(camera);
        }
    }
}

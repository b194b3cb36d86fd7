using System;
using UnityEngine;

namespace RouteCreator
{
    /// <summary>
    /// The sprites of a node's marker: first, inner and last node, each normal, hovered and
    /// pressed, and the one a node shows when it is created.
    /// </summary>
    [Serializable]
    public class NodeSprites
    {
        public Sprite onNodeCreation;
        public Sprite initialNormal;
        public Sprite initialHover;
        public Sprite initialPressed;
        public Sprite middleNormal;
        public Sprite middleHover;
        public Sprite middlePressed;
        public Sprite finalNormal;
        public Sprite finalHover;
        public Sprite finalPressed;
    }
}

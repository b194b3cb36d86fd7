/*
 * A clickable marker on one lane point. Expand places its UI at the point, moved along the ground
 * normal and facing along it. A click sends an Upstream with the marker's lane and point ids to
 * the parent. The UI object is shown, hidden and destroyed together with the node.
 */
using UnityEngine;
using RouteCreator.UI;

namespace RouteCreator
{
    public class Leaf : Node
    {
        [SerializeField]
        private float offset = 0.1f;

        [SerializeField]
        private float securityMargin = 1.1f;

        [SerializeField]
        private LeafUI ui;

        public void SetSprite(Sprite newSprite)
        {
            ui.SetSprite(newSprite);
        }

        /// <summary>
        /// Runs after SetName in Expand and Rebuild, so the UI gets the formatted node name.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            ui.name = name;
            ui.Canvas = dependencySolver.GetCanvas();
        }

        protected internal override void Expand(ExpandStream expandStream)
        {
            base.Expand(expandStream);
            Vector3 position = GetPosition();
            Quaternion rotation = GetRotation();
            Vector3 up = CalculateUp(position);
            Draw(position - up, rotation);
        }

        protected virtual Vector3 GetPosition()
        {
            return MyPoint.point;
        }

        protected virtual Quaternion GetRotation()
        {
            Vector3 position = GetPosition();
            return Quaternion.LookRotation(CalculateUp(position));
        }

        /// <summary>
        /// Casts down from offset above the point over offset × securityMargin, which with the
        /// defaults is 0.1 × 1.1 = 0.11 and reaches 0.01 below the point. On a hit, the surface
        /// normal replaces world up. The result is negated, so GetRotation faces into the ground
        /// and Expand's position - up lifts the marker one unit along the normal.
        /// </summary>
        protected Vector3 CalculateUp(Vector3 point)
        {
            var up = Vector3.up;
            var raycastStart = point + offset * Vector3.up;
            if (Physics.Raycast(raycastStart, Vector3.down,
                out var hit, offset * securityMargin))
            {
                up = hit.normal;
            }
            return -up;
        }

        public void OnClick()
        {
            EvaluateRouteUpstream(new Upstream(this, LaneId, PointId));
        }

        protected internal override void EvaluateRouteUpstream(Upstream upstream)
        {
            Parent.EvaluateRouteUpstream(upstream);
        }

        protected void Draw(Vector3 point, Quaternion rotation)
        {
            ui.SetPositionAndRotation(point, rotation);
        }

        private void OnEnable()
        {
            if (ui != null)
            {
                ui.gameObject.SetActive(true);
            }
        }

        private void OnDisable()
        {
            if (ui != null)
            {
                ui.gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            if (ui != null)
            {
                Destroy(ui.gameObject);
            }
        }
    }
}

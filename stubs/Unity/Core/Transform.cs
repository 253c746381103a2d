// Stand-in for UnityEngine.Transform and RectTransform: parent, children in sibling order, position and scale (no rotation), anchors and a rect computed from the parent's.
using System;
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform ParentValue;
        [NonSerialized] internal readonly List<Transform> Children = new List<Transform>();
        internal Vector3 LocalPositionValue;
        internal Vector3 LocalScaleValue = Vector3.one;

        public Transform parent => ParentValue;

        public int childCount => Children.Count;

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        public Vector3 localScale
        {
            get { return LocalScaleValue; }
            set { LocalScaleValue = value; }
        }

        /// <summary>Kept only: nothing is drawn, so rotation moves nothing.</summary>
        public Vector3 localEulerAngles { get; set; }

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        /// <summary>World position; for UI under a screen-space canvas, screen pixels from the bottom left.</summary>
        public Vector3 position
        {
            get { return WorldOrigin(); }
            set
            {
                if (ParentValue == null)
                {
                    SetLocalPosition(value);
                }
                else
                {
                    Vector3 origin = ParentValue.WorldOrigin();
                    Vector3 scale = ParentValue.WorldScale();
                    SetLocalPosition(new Vector3(Divide(value.x - origin.x, scale.x), Divide(value.y - origin.y, scale.y), Divide(value.z - origin.z, scale.z)));
                }
            }
        }

        internal virtual Vector3 GetLocalPosition()
        {
            return LocalPositionValue;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            LocalPositionValue = value;
        }

        internal virtual Vector3 WorldOrigin()
        {
            if (ParentValue == null)
            {
                return GetLocalPosition();
            }

            Vector3 origin = ParentValue.WorldOrigin();
            Vector3 scale = ParentValue.WorldScale();
            Vector3 local = GetLocalPosition();
            return new Vector3(origin.x + scale.x * local.x, origin.y + scale.y * local.y, origin.z + scale.z * local.z);
        }

        internal virtual Vector3 WorldScale()
        {
            return ParentValue == null ? LocalScaleValue : Vector3.Scale(ParentValue.WorldScale(), LocalScaleValue);
        }

        private static float Divide(float a, float b)
        {
            return b == 0 ? a : a / b;
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>A plain Transform put under a RectTransform becomes a RectTransform.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent is RectTransform && !(this is RectTransform))
            {
                gameObject.EnsureRectTransform().SetParent(parent, worldPositionStays);
                return;
            }

            if (parent == ParentValue)
            {
                return;
            }

            bool wasActive = gameObject.activeInHierarchy;
            Vector3 worldPosition = WorldOrigin();
            Vector3 worldScale = WorldScale();

            if (ParentValue != null)
            {
                ParentValue.Children.Remove(this);
            }
            else
            {
                SceneState.Roots.Remove(gameObject);
            }

            ParentValue = parent;

            if (parent != null)
            {
                parent.Children.Add(this);
            }
            else if (!gameObject.IsAsset)
            {
                SceneState.Roots.Add(gameObject);
            }

            if (worldPositionStays)
            {
                Vector3 parentScale = parent == null ? Vector3.one : parent.WorldScale();
                LocalScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                position = worldPosition;
            }

            if (wasActive != gameObject.activeInHierarchy)
            {
                SceneState.ActivationChanged(gameObject, !wasActive);
            }

            SceneState.RectMayHaveChanged(this);
        }

        public int GetSiblingIndex()
        {
            return ParentValue == null ? SceneState.Roots.IndexOf(gameObject) : ParentValue.Children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // For a root object this stub does nothing, while Unity reorders the scene's root
            // objects.
            if (ParentValue == null)
            {
                return;
            }

            List<Transform> siblings = ParentValue.Children;
            siblings.Remove(this);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        /// <summary>Finds a child by name (inactive ones too), or a descendant by a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform current = this;

            foreach (string part in path.Split('/'))
            {
                current = current.Children.Find(c => c.gameObject.name == part);

                if (current == null)
                {
                    return null;
                }
            }

            return current;
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;

            foreach (Transform child in Children.ToArray())
            {
                foreach (Transform t in child.SelfAndDescendants())
                {
                    yield return t;
                }
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        private Vector2 AnchorMinValue = new Vector2(0.5f, 0.5f);
        private Vector2 AnchorMaxValue = new Vector2(0.5f, 0.5f);
        private Vector2 PivotValue = new Vector2(0.5f, 0.5f);
        private Vector2 AnchoredPositionValue;
        private Vector2 SizeDeltaValue = new Vector2(100, 100);
        internal float LocalPositionZ;

        /// <summary>The size last reported, to tell OnRectTransformDimensionsChange when it changes.</summary>
        [NonSerialized] internal Vector2? LastSize;

        public Vector2 anchorMin
        {
            get { return AnchorMinValue; }
            set { AnchorMinValue = value; SceneState.RectMayHaveChanged(this); }
        }

        public Vector2 anchorMax
        {
            get { return AnchorMaxValue; }
            set { AnchorMaxValue = value; SceneState.RectMayHaveChanged(this); }
        }

        public Vector2 pivot
        {
            get { return PivotValue; }
            set { PivotValue = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return AnchoredPositionValue; }
            set { AnchoredPositionValue = value; }
        }

        public Vector2 sizeDelta
        {
            get { return SizeDeltaValue; }
            set { SizeDeltaValue = value; SceneState.RectMayHaveChanged(this); }
        }

        public Vector2 offsetMin
        {
            get { return AnchoredPositionValue - Vector2.Scale(SizeDeltaValue, PivotValue); }
            set
            {
                Vector2 change = value - offsetMin;
                SizeDeltaValue -= change;
                AnchoredPositionValue += Vector2.Scale(change, Vector2.one - PivotValue);
                SceneState.RectMayHaveChanged(this);
            }
        }

        public Vector2 offsetMax
        {
            get { return AnchoredPositionValue + Vector2.Scale(SizeDeltaValue, Vector2.one - PivotValue); }
            set
            {
                Vector2 change = value - offsetMax;
                SizeDeltaValue += change;
                AnchoredPositionValue += Vector2.Scale(change, PivotValue);
                SceneState.RectMayHaveChanged(this);
            }
        }

        /// <summary>The rect in local space, around the pivot: the parent's size between the anchors plus sizeDelta.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-PivotValue.x * size.x, -PivotValue.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentSize();
            int i = (int)axis;
            Vector2 delta = SizeDeltaValue;
            delta[i] = size - parentSize[i] * (AnchorMaxValue[i] - AnchorMinValue[i]);
            sizeDelta = delta;
        }

        /// <summary>Corners bottom left, top left, top right, bottom right in world space (screen pixels for screen-space canvases).</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            Vector3 origin = WorldOrigin();
            Vector3 scale = WorldScale();
            fourCornersArray[0] = new Vector3(origin.x + scale.x * r.xMin, origin.y + scale.y * r.yMin, origin.z);
            fourCornersArray[1] = new Vector3(origin.x + scale.x * r.xMin, origin.y + scale.y * r.yMax, origin.z);
            fourCornersArray[2] = new Vector3(origin.x + scale.x * r.xMax, origin.y + scale.y * r.yMax, origin.z);
            fourCornersArray[3] = new Vector3(origin.x + scale.x * r.xMax, origin.y + scale.y * r.yMin, origin.z);
        }

        internal Vector2 Size()
        {
            Canvas canvas = ScreenCanvas();

            if (canvas != null)
            {
                return new Vector2(Screen.width / canvas.scaleFactor, Screen.height / canvas.scaleFactor);
            }

            return Vector2.Scale(ParentSize(), AnchorMaxValue - AnchorMinValue) + SizeDeltaValue;
        }

        private Vector2 ParentSize()
        {
            return ParentValue is RectTransform parentRect && ScreenCanvas() == null ? parentRect.Size() : Vector2.zero;
        }

        /// <summary>The canvas when this is the root canvas of a screen-space tree: it takes the screen size and position.</summary>
        internal Canvas ScreenCanvas()
        {
            Canvas canvas = gameObject.GetComponent<Canvas>();

            if (canvas == null || canvas.renderMode == RenderMode.WorldSpace)
            {
                return null;
            }

            for (Transform t = ParentValue; t != null; t = t.ParentValue)
            {
                if (t.gameObject.GetComponent<Canvas>() != null)
                {
                    return null;
                }
            }

            return canvas;
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 anchorReference = Vector2.zero;

            if (ParentValue is RectTransform parentRect)
            {
                Rect r = parentRect.rect;
                Vector2 anchor = AnchorMinValue + Vector2.Scale(AnchorMaxValue - AnchorMinValue, PivotValue);
                anchorReference = new Vector2(r.xMin + r.width * anchor.x, r.yMin + r.height * anchor.y);
            }

            return new Vector3(anchorReference.x + AnchoredPositionValue.x, anchorReference.y + AnchoredPositionValue.y, LocalPositionZ);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Vector3 current = GetLocalPosition();
            AnchoredPositionValue += new Vector2(value.x - current.x, value.y - current.y);
            LocalPositionZ = value.z;
        }

        internal override Vector3 WorldOrigin()
        {
            return ScreenCanvas() != null ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0) : base.WorldOrigin();
        }

        internal override Vector3 WorldScale()
        {
            Canvas canvas = ScreenCanvas();
            return canvas != null ? new Vector3(canvas.scaleFactor, canvas.scaleFactor, canvas.scaleFactor) : base.WorldScale();
        }
    }
}

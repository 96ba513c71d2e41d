/*
 * Shows an externally built Mesh through a UGUI CanvasRenderer instead of letting the Graphic
 * generate vertices. OnPopulateMesh emits nothing, and sharedMesh is handed to the renderer during
 * the PreRender rebuild (unless culled) and again in every Update, edit mode included. The texture
 * property overrides the material's main texture and marks the material dirty when it changes.
 */
namespace DragonBones
{
    /// <summary>
    /// 在 UGUI Canvas 上显示的 Mesh, 需要挂在一个子节点上.
    /// </summary>
    [UnityEngine.DisallowMultipleComponent]
    [UnityEngine.ExecuteInEditMode]
    [UnityEngine.RequireComponent(typeof(UnityEngine.CanvasRenderer))]
    [UnityEngine.RequireComponent(typeof(UnityEngine.RectTransform))]
    public class UnityUGUIDisplay : UnityEngine.UI.MaskableGraphic
    {
        #region Fields/properties
        /// <summary>
        /// Assigned from outside; this component only passes it to the CanvasRenderer.
        /// </summary>
        [UnityEngine.HideInInspector] public UnityEngine.Mesh sharedMesh = null;

        public override UnityEngine.Texture mainTexture
        {
            get
            {
                // Falls back to the material's texture while no texture has been assigned.
                return _texture == null ? material.mainTexture : _texture;
            }
        }
        #endregion

        /// <summary>
        /// 主贴图
        /// </summary>
        private UnityEngine.Texture _texture;
        public UnityEngine.Texture texture
        {
            get { return _texture; }
            set
            {
                if (_texture == value)
                {
                    return;
                }
                _texture = value;

                SetMaterialDirty();
            }
        }

        /// <summary>
        /// 覆盖 更新网格
        /// </summary>
        protected override void OnPopulateMesh(UnityEngine.UI.VertexHelper vh)
        {
            // Leaves the Graphic's own geometry empty; what is drawn comes from sharedMesh.
            vh.Clear();
        }

        /// <summary>
        /// 覆盖 重新绘制逻辑
        /// </summary>
        public override void Rebuild(UnityEngine.UI.CanvasUpdate update)
        {
            base.Rebuild(update);
            if (canvasRenderer.cull)
                return;
            switch (update)
            {
                case UnityEngine.UI.CanvasUpdate.PreRender:
                    {
                        // Runs after base.Rebuild has applied the empty geometry, so sharedMesh
                        // replaces it.
                        canvasRenderer.SetMesh(sharedMesh);
                    }
                    break;
            }
        }

        void Update()
        {
                canvasRenderer.SetMesh(sharedMesh);
        }
    }
}

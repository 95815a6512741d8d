// Stand-in for Unity's UnityEngine.UI layout and canvas-update interfaces (com.unity.ugui) that
// src/ implements (FlowLayout). There is no layout pass here: such components lay themselves out
// from their own Start/OnEnable.
namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        PostLayout = 2
    }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
        void LayoutComplete();
        void GraphicUpdateComplete();
        bool IsDestroyed();
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController { }
}

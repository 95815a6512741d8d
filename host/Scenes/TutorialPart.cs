using UnityEngine;
using static Backgammon.Host.SceneKit;

namespace Backgammon.Host.Scenes
{
    /// <summary>
    /// The tutorial's part of the Backgammon scene: TutorialManager with its canvas (shown only
    /// while the tutorial is active) and the steps the tutorial animator enables one after another.
    /// </summary>
    public static class TutorialPart
    {
        public static void Build(BackgammonScene.Parts p, GameObject root)
        {
            var managerGo = Obj("TutorialManager", root.transform);
            var canvas = Obj("TutorialCanvas", managerGo.transform);
            Common.Canvas(canvas);
            var manager = p.TutorialManager = Add(managerGo, "Zalnorel.Backgammon.Tutorial.TutorialManager");
            Set(manager, "tutorialCanvasB", canvas);
            var animator = Add<Animator>(canvas);
            Set(manager, "tutorialAnimator", animator);
        }
    }
}

/*
 * Builds small RectTransform trees with no host or scene, adds one layout component, and checks
 * what it computes. Each test resets the engine first, so objects from earlier tests are gone.
 * Rect makes the sized nodes both tests use.
 */
using UnityEngine;
using Xunit;

namespace Backgammon.Tests
{
    /// <summary>The shared layout pieces: the horizontal flow layout and the paged scroller.</summary>
    public class LayoutTests
    {
        static GameObject Rect(string name, Transform parent, float width, float height)
        {
            var go = new GameObject(name, typeof(RectTransform));
            // With false, the new object keeps its local values instead of being moved to hold its
            // world position under the parent.
            go.transform.SetParent(parent, false);
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
            return go;
        }

        [Fact]
        public void ARightAlignedFlowEndsItsChildrenAtTheRightPadding()
        {
            Engine.Reset();
            var row = Rect("Row", null, 200, 50);
            var child = Rect("Child", row.transform, 40, 20);
            // No frame runs between adding the layout and the assertion, so the child's position
            // is read as it stands right after these settings.
            var flow = row.AddComponent<HorizontalFlowLayout>();
            flow.padding = new FlowLayout.Padding { left = 10, right = 5 };
            flow.alignment = FlowLayout.AlignmentType.MiddleRight;
            // The row's right edge is at 100: the child's right edge at 95, its centre at 75.
            Assert.Equal(75f, child.transform.localPosition.x);
        }

        [Fact]
        public void AScrollerOfOnePageStartsOnIt()
        {
            Engine.Reset();
            var scroller = Rect("Scroller", null, 400, 300);
            var pages = Rect("Pages", scroller.transform, 400, 300);
            Rect("Page", pages.transform, 400, 300);
            var scroll = scroller.AddComponent<MyScrollRect>();
            var snap = scroller.AddComponent<HorizontalScrollSnap>();
            snap.ScreensContainer = pages.transform;
            snap.screensPerItem = 1;
            // Runs 0.2 seconds of game time so the scroller's startup has run before its state is
            // read.
            Engine.Run(0.2f);
            // A single page is the edge case here: the position must still be a number, and the
            // current screen must be the first one, 0.
            Assert.False(float.IsNaN(scroll.horizontalNormalizedPosition));
            Assert.Equal(0, snap.CurrentScreen());
        }
    }
}

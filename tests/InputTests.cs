/*
 * Feeds scripted touches into a freshly started game frame by frame and records, in order, which
 * of four input events InputEventManager raises. Touch starts the game and registers the
 * recorders. It then runs each array as one frame through Input.SetTouches and Engine.Step, and
 * ends with a frame with no touches.
 */
using System.Collections.Generic;
using Framework;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Touch input as the game starts it: TouchInput's statuses turn the device's touches into input events.
    /// </summary>
    public class InputTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test's list starts empty.
        /// </summary>
        private readonly List<string> events = new List<string>();

        private void Record(InputEventEnum inputEvent)
        {
            // The handler ignores the touches it is given and keeps only the event's name.
            InputEventManager.RegisterEvent(inputEvent, touches => events.Add(inputEvent.ToString()));
        }

        private static void Frame(params Touch[] touches)
        {
            Input.SetTouches(touches);
            Engine.Step();
        }

        private List<string> Touch(params Touch[][] frames)
        {
            GameRun.Start(GameRun.NewDataFolder());
            Record(InputEventEnum.SingleTouchDown);
            Record(InputEventEnum.SingleTouchClick);
            Record(InputEventEnum.SingleTouchUp);
            Record(InputEventEnum.DoubleTouches);
            foreach (var frame in frames)
            {
                Frame(frame);
            }
            Frame();
            return events;
        }

        private static Touch At(float x, float y, TouchPhase phase, int finger = 0, float moved = 0)
        {
            // moved fills both axes of deltaPosition, so 20 gives (20, 20).
            return new Touch { fingerId = finger, position = new Vector2(x, y), deltaPosition = new Vector2(moved, moved), phase = phase };
        }

        [Fact]
        public void TapIsDownClickUp()
        {
            // A 5-pixel drift between down and up still counts as a click.
            var seen = Touch(new[] { At(500, 900, TouchPhase.Began) }, new[] { At(505, 900, TouchPhase.Ended) });

            Assert.Equal(new[] { "SingleTouchDown", "SingleTouchClick", "SingleTouchUp" }, seen);
        }

        [Fact]
        public void TouchMovedFiftyPixelsIsNoClick()
        {
            // A 60-pixel move, from 500 to 560, takes the click away but keeps down and up.
            var seen = Touch(new[] { At(500, 900, TouchPhase.Began) }, new[] { At(560, 900, TouchPhase.Moved) },
                new[] { At(560, 900, TouchPhase.Ended) });

            Assert.Equal(new[] { "SingleTouchDown", "SingleTouchUp" }, seen);
        }

        [Fact]
        public void SecondFingerTurnsIntoDoubleTouch()
        {
            // The second finger begins while the first is held, so no click is raised.
            var seen = Touch(new[] { At(500, 900, TouchPhase.Began) },
                new[] { At(500, 900, TouchPhase.Stationary), At(700, 1100, TouchPhase.Began, 1) },
                new[] { At(480, 880, TouchPhase.Moved), At(720, 1120, TouchPhase.Moved, 1) });

            Assert.Equal("SingleTouchDown", seen[0]);
            Assert.Contains("DoubleTouches", seen);
            Assert.DoesNotContain("SingleTouchClick", seen);
        }

        [Fact]
        public void PinchKeepsBothFingersMoves()
        {
            Touch(new[] { At(500, 900, TouchPhase.Began), At(700, 1100, TouchPhase.Began, 1) },
                new[] { At(480, 880, TouchPhase.Moved, 0, -20), At(720, 1120, TouchPhase.Moved, 1, 20) });

            // Assert.Equal uses Vector3.Equals, an exact compare rather than the tolerant ==, and
            // each finger's delta has z = 0.
            Assert.Equal(new Vector3(-20, -20, 0), TouchInput.Instance.GetTouchDelta(0));
            Assert.Equal(new Vector3(20, 20, 0), TouchInput.Instance.GetTouchDelta(1));
        }
    }
}

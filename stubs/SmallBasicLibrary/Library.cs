// Stands in for the Small Basic runtime library: its math, clock, program, text window and
// application classes, with only the members that the game calls.
using System.Diagnostics;
using System.Threading;

namespace Microsoft.SmallBasic.Library {
    public static class Math {
        private static readonly System.Random random = new System.Random();

        /// <summary>A random whole number from 1 to maxNumber.</summary>
        public static Primitive GetRandomNumber(Primitive maxNumber) {
            return random.Next(1, (int)maxNumber.Number + 1);
        }
        public static Primitive Abs(Primitive number) {
            return System.Math.Abs(number.Number);
        }
        public static Primitive Power(Primitive baseNumber, Primitive exponent) {
            return (decimal)System.Math.Pow((double)baseNumber.Number, (double)exponent.Number);
        }
    }

    public static class Clock {
        private static readonly Stopwatch watch = Stopwatch.StartNew();

        public static Primitive ElapsedMilliseconds {
            get { return (decimal)watch.Elapsed.TotalMilliseconds; }
        }
    }

    public static class Program {
        public static void Delay(Primitive milliSeconds) {
            Thread.Sleep((int)milliSeconds.Number);
        }
    }

    public static class TextWindow {
        /// <summary>
        /// This stand-in never shows a text window, so there is never anything to pause for.
        /// </summary>
        public static void PauseIfVisible() {
        }
    }
}

namespace Microsoft.SmallBasic.Library.Internal {
    public static class SmallBasicApplication {
        /// <summary>The graphics window opens on first use, so nothing needs to start here.</summary>
        public static void BeginProgram() {
        }
        /// <summary>Keeps the finished program on screen until its window is closed.</summary>
        public static void EndProgram() {
            GraphicsWindow.WaitUntilClosed();
        }
    }
}

// Stands in for the Small Basic runtime library: its graphics window and shapes, drawn with
// Windows Forms instead of WPF, with only the members that the game calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.SmallBasic.Library {
    public static class GraphicsWindow {
        private static Form form;
        private static Thread thread;

        public static event SmallBasicCallback KeyDown;
        public static event SmallBasicCallback KeyUp;

        public static Primitive BrushColor { get; set; }
        public static Primitive PenColor { get; set; }
        public static Primitive LastKey { get; private set; }

        public static Primitive Width {
            get { return Show().ClientSize.Width; }
        }
        public static Primitive Height {
            get { return Show().ClientSize.Height; }
        }

        /// <summary>
        /// Opens the window on first use, on a UI thread of its own, so that the program's loop on
        /// the calling thread keeps running.
        /// </summary>
        internal static Form Show() {
            if (form == null) {
                var shown = new ManualResetEvent(false);
                thread = new Thread(() => {
                    var window = new Window();
                    window.Shown += delegate { shown.Set(); };
                    Application.Run(window);
                });
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                shown.WaitOne();
            }
            return form;
        }
        internal static void WaitUntilClosed() {
            if (thread != null) {
                thread.Join();
            }
        }

        private sealed class Window : Form {
            public Window() {
                form = this;
                Text = "Graphics Window";
                ClientSize = new Size(640, 480);
                BackColor = Color.White;
                DoubleBuffered = true;
                var timer = new System.Windows.Forms.Timer { Interval = 15 };
                timer.Tick += delegate { Invalidate(); };
                timer.Start();
            }
            protected override void OnKeyDown(KeyEventArgs e) {
                LastKey = e.KeyCode.ToString();
                GraphicsWindow.KeyDown?.Invoke();
            }
            protected override void OnKeyUp(KeyEventArgs e) {
                LastKey = e.KeyCode.ToString();
                GraphicsWindow.KeyUp?.Invoke();
            }
            protected override void OnPaint(PaintEventArgs e) {
                Shapes.Draw(e.Graphics);
            }
            // Closing the window ends the program, even while its loop still runs.
            protected override void OnFormClosed(FormClosedEventArgs e) {
                Environment.Exit(0);
            }
        }
    }

    public static class Shapes {
        private static readonly List<Shape> shapes = new List<Shape>();
        private static int count;

        public static Primitive AddEllipse(Primitive width, Primitive height) {
            return Add(true, width, height);
        }
        public static Primitive AddRectangle(Primitive width, Primitive height) {
            return Add(false, width, height);
        }
        /// <summary>Sets the shape's top-left corner.</summary>
        public static void Move(Primitive shapeName, Primitive x, Primitive y) {
            lock (shapes) {
                var shape = shapes.Find(s => s.Name == shapeName.ToString());
                if (shape != null) {
                    shape.Bounds.Location = new PointF((float)x.Number, (float)y.Number);
                }
            }
        }
        public static void Remove(Primitive shapeName) {
            lock (shapes) {
                shapes.RemoveAll(s => s.Name == shapeName.ToString());
            }
        }
        internal static void Draw(Graphics graphics) {
            lock (shapes) {
                foreach (var shape in shapes) {
                    using (var brush = new SolidBrush(shape.Brush))
                    using (var pen = new Pen(shape.Pen)) {
                        var b = shape.Bounds;
                        if (shape.IsEllipse) {
                            graphics.FillEllipse(brush, b);
                            graphics.DrawEllipse(pen, b.X, b.Y, b.Width, b.Height);
                        } else {
                            graphics.FillRectangle(brush, b);
                            graphics.DrawRectangle(pen, b.X, b.Y, b.Width, b.Height);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds a shape at the top-left corner, filled with the brush colour and outlined with the
        /// pen colour, and returns its name.
        /// </summary>
        private static Primitive Add(bool isEllipse, Primitive width, Primitive height) {
            GraphicsWindow.Show();
            lock (shapes) {
                // Colours are read only as names through Color.FromName, which gives an all-zero,
                // transparent colour for any other text; Small Basic also takes hex colours such
                // as "#FF0000", which would draw as nothing here.
                var shape = new Shape {
                    Name = (isEllipse ? "Ellipse" : "Rectangle") + (++count),
                    IsEllipse = isEllipse,
                    Bounds = new RectangleF(0, 0, (float)width.Number, (float)height.Number),
                    Brush = Color.FromName(GraphicsWindow.BrushColor.ToString()),
                    Pen = Color.FromName(GraphicsWindow.PenColor.ToString())
                };
                shapes.Add(shape);
                return shape.Name;
            }
        }

        private sealed class Shape {
            public string Name;
            public bool IsEllipse;
            public RectangleF Bounds;
            public Color Brush;
            public Color Pen;
        }
    }
}

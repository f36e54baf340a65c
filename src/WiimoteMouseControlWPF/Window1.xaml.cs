/*
 * Turns a Wiimote into a mouse for the primary screen. Connecting asks the Wiimote for infrared
 * and accelerometer reports. Each report arrives through wiimote_WiimoteChanged, which stores the
 * state and queues UpdateWiimoteState on the UI thread. UpdateWiimoteState moves the cursor from
 * the infrared midpoint, then passes each button to a write-only property. A pressed or released
 * button sends native mouse input through SendInput, and a Home press closes the window. While
 * minimized, the window is hidden and a tray icon restores it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WiimoteLib;

namespace WiimoteMouseControlWPF
{
    public partial class Window1 : Window
    {
        Wiimote wiimote = new Wiimote();
        private System.Windows.Forms.NotifyIcon m_notifyIcon;

        /// <summary>
        /// Held by wiimote_WiimoteChanged while it writes wiimoteState.
        /// </summary>
        private System.Threading.Mutex wiimoteStateMutex = new System.Threading.Mutex();

        /// <summary>
        /// Each counter is only ever 0 or 1, and records whether the input for the button's current
        /// state has already been sent. Reports repeat while a button is held, so without these a
        /// held button would send the same input again on every report.
        /// </summary>
        private int mouseLeftButtonDown_NumberOfTimes = 0;
        private int mouseLeftButtonUp_NumberOfTimes = 0;
        private int mouseLeftClick_NumberOfTimes = 0;
        private int mouseRightClick_NumberOfTimes = 0;

        /// <summary>
        /// Written on the Wiimote event thread and read by UpdateWiimoteState on the UI thread.
        /// </summary>
        private WiimoteState wiimoteState;

        [DllImport("user32.dll", SetLastError = true)]
                    private static extern uint SendInput(uint nInputs, INPUT[] pInputs, int cbSize);
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr GetMessageExtraInfo();

                /// <summary>
                /// With MOUSEEVENTF.ABSOLUTE, SendInput reads dx and dy on a 0 to 65535 scale
                /// across the screen. For example, x = 960 on a 1920-wide screen gives 960 * 65535
                /// / 1920 = 32767.5, which Math.Round rounds to even, giving 32768.
                /// </summary>
                public static uint Move(int x, int y)
        {
            float screenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            float screenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;

            INPUT mouseInput = new INPUT();
            mouseInput.u.mi.dx = ((int)Math.Round(x * (65535f / screenWidth), 0));
            mouseInput.u.mi.dy = ((int)Math.Round(y * (65535f / screenHeight), 0));
            mouseInput.u.mi.mouseData = 0;
            mouseInput.u.mi.dwFlags = (int)MOUSEEVENTF.ABSOLUTE | (int)MOUSEEVENTF.MOVE;
            INPUT[] inputs = new INPUT[] { mouseInput };
            return SendInput(1, inputs, Marshal.SizeOf(mouseInput));
        }

                /// <summary>
                /// The press and the release go in one SendInput call, so they are inserted back to
                /// back. The return value is the number of events inserted, which is 2 on success.
                /// </summary>
                public static uint LeftClick()
        {
            INPUT mouseDownInput = new INPUT();
            mouseDownInput.u.mi.dx = 0;
            mouseDownInput.u.mi.dy = 0;
            mouseDownInput.u.mi.mouseData = 0;
            mouseDownInput.u.mi.dwFlags = (int)MOUSEEVENTF.LEFTDOWN;

                        // INPUT is a struct, so this assignment copies it, and changing the copy's
                        // flags leaves the press event unchanged.
                        INPUT mouseUpInput = mouseDownInput;
            mouseUpInput.u.mi.dwFlags = (int)MOUSEEVENTF.LEFTUP;

            INPUT[] inputs = new INPUT[] { mouseDownInput, mouseUpInput };
            // cbSize is the size of a single INPUT and not of the whole array.
            return SendInput(2, inputs, Marshal.SizeOf(mouseDownInput));
        }

                public static uint RightClick()
        {
            INPUT mouseDownInput = new INPUT();
            mouseDownInput.u.mi.dx = 0;
            mouseDownInput.u.mi.dy = 0;
            mouseDownInput.u.mi.mouseData = 0;
            mouseDownInput.u.mi.dwFlags = (int)MOUSEEVENTF.RIGHTDOWN;

                        INPUT mouseUpInput = mouseDownInput;
            mouseUpInput.u.mi.dwFlags = (int)MOUSEEVENTF.RIGHTUP;

            INPUT[] inputs = new INPUT[] { mouseDownInput, mouseUpInput };
            return SendInput(2, inputs, Marshal.SizeOf(mouseDownInput));
        }

                /// <summary>
                /// A press with no release, used by AButton so the left button can stay down while
                /// the cursor moves.
                /// </summary>
                public static uint MouseInputLeftButtonDown()
        {
            INPUT mouseDownInput = new INPUT();
            mouseDownInput.u.mi.dx = 0;
            mouseDownInput.u.mi.dy = 0;
            mouseDownInput.u.mi.mouseData = 0;
            mouseDownInput.u.mi.dwFlags = (int)MOUSEEVENTF.LEFTDOWN;

            INPUT[] inputs = new INPUT[] { mouseDownInput };
            return SendInput(1, inputs, Marshal.SizeOf(mouseDownInput));
        }

                public static uint MouseInputLeftButtonUp()
        {
            INPUT mouseUpInput = new INPUT();
            mouseUpInput.u.mi.dx = 0;
            mouseUpInput.u.mi.dy = 0;
            mouseUpInput.u.mi.mouseData = 0;
            mouseUpInput.u.mi.dwFlags = (int)MOUSEEVENTF.LEFTUP;

            INPUT[] inputs = new INPUT[] { mouseUpInput };
            return SendInput(1, inputs, Marshal.SizeOf(mouseUpInput));
        }

                /// <summary>
                /// The tray icon is set up here but not shown. OnIsVisibleChanged controls whether
                /// it is visible. The icon file is loaded by a relative path.
                /// </summary>
                public Window1()
        {
            InitializeComponent();

            wiimote.WiimoteChanged += wiimote_WiimoteChanged;

            m_notifyIcon = new System.Windows.Forms.NotifyIcon();
            m_notifyIcon.BalloonTipText = "Try playing a game using the wiimote!";
            m_notifyIcon.BalloonTipTitle = "Wiimote Mouse Control Minimized";
            m_notifyIcon.Text = "Wiimote Mouse Control";
            m_notifyIcon.Icon = new System.Drawing.Icon("warpwhistle.ico");
            m_notifyIcon.Click += m_notifyIcon_Click;
        }

        /// <summary>
        /// Holds the last state other than minimized, so a click on the tray icon can restore it.
        /// </summary>
        private System.Windows.WindowState m_storedWindowState = WindowState.Normal;

        /// <summary>
        /// Write-only. Assigning a point moves the system cursor in screen pixels.
        /// </summary>
        private System.Drawing.Point SetMouseCursor
        {
            set
            {
                //Sets the mouse to the specified coordinates points.
                System.Windows.Forms.Cursor.Position = value;
            }
        }

        private void buttonConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                wiimote.Connect();
                // UpdateWiimoteState reads the infrared midpoint, so a report type that carries
                // infrared data is required.
                wiimote.SetReportType(
                                    Wiimote.InputReport.IRAccel,
                                    true);

                                                
                wiimote.SetRumble(false);
                wiimote.SetLEDs(false, false, false, false);
            }
            catch (Exception ex)
            {
                // Any failure to connect or configure is shown as text only, so the button can be
                // clicked again.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// m_notifyIcon is set to null so the handlers that check it do not touch the disposed
        /// icon.
        /// </summary>
        private void WiimoteMouseControlWPF_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_notifyIcon.Dispose();
            m_notifyIcon = null;
            if (wiimote.IsConnected)
                wiimote.Disconnect();
        }

        private void wiimote_WiimoteChanged(object sender, WiimoteChangedEventArgs args)
        {
            wiimoteStateMutex.WaitOne();
            wiimoteState = args.WiimoteState;
            // Send is the highest dispatcher priority. UpdateWiimoteState reads the wiimoteState
            // field, not args, so it acts on whatever state was stored most recently.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new UpdateWiimoteStateDelegate(UpdateWiimoteState), args);
            wiimoteStateMutex.ReleaseMutex();
        }

        private delegate void UpdateWiimoteStateDelegate(WiimoteChangedEventArgs args);

        private void UpdateWiimoteState(WiimoteChangedEventArgs args)
        {
            // The raw infrared midpoint is in the camera's 1024x768 pixels, so it is scaled to the
            // primary screen; X is flipped, as the camera sees the bar move against the pointing.
            this.SetMouseCursor = new System.Drawing.Point(
                (int)((1 - wiimoteState.IRState.RawMidX / 1024f) * System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width),
                (int)(wiimoteState.IRState.RawMidY / 768f * System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height));
            // These setters run on every report. Each one compares the value with its counter, so
            // it acts only when the button changes between pressed and released.
            this.HomeButton = wiimoteState.ButtonState.Home;
            this.AButton = wiimoteState.ButtonState.A;
            this.BButton = wiimoteState.ButtonState.B;
            this.PlusButton = wiimoteState.ButtonState.Plus;

        }

        /// <summary>
        /// A report with Home pressed closes the window, which runs the Closing handler that
        /// disconnects the Wiimote.
        /// </summary>
        private bool HomeButton
        {
            set
            {
                if (value == true)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Holds the left button down for as long as A is held, which allows dragging. A press
        /// clears the release counter and sends LEFTDOWN once. A release clears the press counter
        /// and sends LEFTUP once.
        /// </summary>
        private bool AButton
        {
            set
            {
                if (value == true)
                {
                    mouseLeftButtonUp_NumberOfTimes = 0;
                    
                                        if (mouseLeftButtonDown_NumberOfTimes < 1)
                    {
                        MouseInputLeftButtonDown();
                        mouseLeftButtonDown_NumberOfTimes += 1;
                    }
                }

                else
                {
                    mouseLeftButtonDown_NumberOfTimes = 0;

                                        // Both counters start at 0, so the first report with A up
                                        // sends one LEFTUP even if A was never pressed.
                                        if (mouseLeftButtonUp_NumberOfTimes < 1)
                    {
                        MouseInputLeftButtonUp();
                        mouseLeftButtonUp_NumberOfTimes += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Sends one full left click for each press of B, however long it is held. Releasing B
        /// resets the counter.
        /// </summary>
        private bool BButton
        {
            set
            {
                if (value == true)
                {
                    if (mouseLeftClick_NumberOfTimes < 1)
                    {
                        LeftClick();
                        mouseLeftClick_NumberOfTimes += 1;
                    }
                }

                else
                {
                    mouseLeftClick_NumberOfTimes = 0;
                }
            }
        }

        /// <summary>
        /// Same one-click-per-press pattern as BButton, but for the right button.
        /// </summary>
        private bool PlusButton
        {
            set
            {
                if (value == true)
                {
                    if (mouseRightClick_NumberOfTimes < 1)
                    {
                        RightClick();
                        mouseRightClick_NumberOfTimes += 1;
                    }
                }

                else
                {
                    mouseRightClick_NumberOfTimes = 0;
                }
            }
        }

                /// <summary>
                /// HARDWAREINPUT, KEYBDINPUT and MOUSEINPUT copy the native field order. A change
                /// in order or size moves data to the wrong place in the native struct.
                /// </summary>
                private struct HARDWAREINPUT
        {
            public int uMsg;
            public short wParamL;
            public short wParamH;
        }

                private struct KEYBDINPUT
        {
            public short wVk;
            public short wScan;
            public int dwFlags;
            public int time;
            public IntPtr dwExtraInfo;
        }

                /// <summary>
                /// This is the largest union member, so it sets the union's size. INPUT is 28 bytes
                /// in a 32-bit process and 40 bytes in a 64-bit one, and SendInput checks cbSize
                /// against this size.
                /// </summary>
                private struct MOUSEINPUT
        {
            public int dx;
            public int dy;
            public int mouseData;
            public int dwFlags;
            public int time;
            public IntPtr dwExtraInfo;
        }

                /// <summary>
                /// The values are bit flags that are combined with OR, so ABSOLUTE | MOVE is
                /// 0x8001.
                /// </summary>
                [Flags()]
        private enum MOUSEEVENTF
        {
            MOVE = 0x1,
            LEFTDOWN = 0x2,
            LEFTUP = 0x4,
            RIGHTDOWN = 0x8,
            RIGHTUP = 0x10,
            MIDDLEDOWN = 0x20,
            MIDDLEUP = 0x40,
            XDOWN = 0x80,
            XUP = 0x100,
            WHEEL = 0x800,
            VIRTUALDESK = 0x4000,
            ABSOLUTE = 0x8000
        }

                [Flags()]
        private enum KEYEVENTF
        {
            EXTENDEDKEY = 0x1,
            KEYUP = 0x2,
            UNICODE = 0x4,
            SCANCODE = 0x8
        }

                /// <summary>
                /// INPUT.type is never assigned in this code, so it stays 0, which is INPUT_MOUSE
                /// and matches the mi member that is filled in.
                /// </summary>
                private enum InputType
        {
            INPUT_MOUSE = 0,
            INPUT_KEYBOARD = 1,
            INPUT_HARDWARE = 2
        }

                /// <summary>
                /// INPUT mirrors the native union: the type tag is followed by the mouse, keyboard
                /// and hardware variants, which all share the same offset. Sequential layout puts
                /// that offset where the native struct has it, 4 in a 32-bit process and 8 in a
                /// 64-bit one.
                /// </summary>
                [StructLayout(LayoutKind.Sequential)]
        private struct INPUT
        {
            public int type;
            public INPUTUNION u;
        }

                /// <summary>
                /// All three members start at offset 0, so writing mi overlays ki and hi, as the
                /// native union does.
                /// </summary>
                [StructLayout(LayoutKind.Explicit)]
        private struct INPUTUNION
        {
            [FieldOffset(0)]
            public MOUSEINPUT mi;
            [FieldOffset(0)]
            public KEYBDINPUT ki;
            [FieldOffset(0)]
            public HARDWAREINPUT hi;
        }


        /// <summary>
        /// A minimized window is hidden instead of staying on the taskbar. The balloon timeout is
        /// 2000 milliseconds.
        /// </summary>
        void OnStateChanged(object sender, EventArgs args)
        {
            if (WindowState == System.Windows.WindowState.Minimized)
            {
                this.Hide();

                if (m_notifyIcon != null)
                    m_notifyIcon.ShowBalloonTip(2000);
            }
            else
                m_storedWindowState = WindowState;
        }

        /// <summary>
        /// The tray icon shows only while the window is hidden. The null check covers the time
        /// after Closing has disposed the icon.
        /// </summary>
        void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (m_notifyIcon != null)
                m_notifyIcon.Visible = !this.IsVisible;
        }

        void m_notifyIcon_Click(object sender, EventArgs e)
        {
            this.Show();
            // Restores the state stored before minimizing, which defaults to Normal.
            WindowState = m_storedWindowState;
        }
    }
}

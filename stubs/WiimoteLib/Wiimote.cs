// A plain stand-in for WiimoteLib and the Wii Remote it reads over Bluetooth, which these
// machines lack: the remote is always found, and its reports carry a state that only SetRumble
// and SetLEDs change, so the infrared midpoint rests at (0, 0) and no button is ever pressed.
using System;
using System.Threading;

namespace WiimoteLib
{
    public class Wiimote
    {
        public enum InputReport
        {
            IRAccel
        }

        public event EventHandler<WiimoteChangedEventArgs> WiimoteChanged;

        private volatile Thread reportThread;

        public bool IsConnected { get; private set; }

        public WiimoteState WiimoteState { get; } = new WiimoteState();

        public void Connect()
        {
            IsConnected = true;
        }

        public void Disconnect()
        {
            reportThread = null;
            IsConnected = false;
        }

        /// <summary>
        /// Continuous reports come from a thread of the stand-in's own, not the caller's, about
        /// every 10 ms; one such thread runs at most, until Disconnect.
        /// </summary>
        public void SetReportType(InputReport type, bool continuous)
        {
            if (!continuous || reportThread != null)
                return;
            reportThread = new Thread(Report) { IsBackground = true };
            reportThread.Start();
        }

        public void SetRumble(bool on)
        {
            WiimoteState.Rumble = on;
        }

        public void SetLEDs(bool led1, bool led2, bool led3, bool led4)
        {
            WiimoteState.LEDs = new bool[] { led1, led2, led3, led4 };
        }

        private void Report()
        {
            while (reportThread == Thread.CurrentThread)
            {
                WiimoteChanged?.Invoke(this, new WiimoteChangedEventArgs(WiimoteState));
                Thread.Sleep(10);
            }
        }
    }

    public class WiimoteChangedEventArgs : EventArgs
    {
        public WiimoteState WiimoteState;

        public WiimoteChangedEventArgs(WiimoteState state)
        {
            WiimoteState = state;
        }
    }

    public class WiimoteState
    {
        public IRState IRState;
        public ButtonState ButtonState;
        public bool Rumble;
        public bool[] LEDs = new bool[4];
    }

    public struct IRState
    {
        public int RawMidX;
        public int RawMidY;
    }

    public struct ButtonState
    {
        public bool A;
        public bool B;
        public bool Plus;
        public bool Home;
    }
}

// A plain stand-in for the PSM runtime and SDK: Sce.PlayStation.Core.Input. The gamepad is the console's
// keyboard: arrow keys or W/A/S/D hold that direction for the frame, Escape or the end of input quits,
// any other key presses Cross. The sticks stay at 0 unless a test sets them.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Sce.PlayStation.Core.Input
{
    [Flags]
    public enum GamePadButtons : uint
    {
        Left = 1 << 0,
        Up = 1 << 1,
        Right = 1 << 2,
        Down = 1 << 3,
        Cross = 1 << 4
    }

    public struct GamePadData
    {
        public GamePadButtons Buttons;
        public GamePadButtons ButtonsDown;
        public float AnalogLeftX;
        public float AnalogLeftY;
        public float AnalogRightX;
        public float AnalogRightY;
    }

    public static class GamePad
    {
        private static GamePadData data;
        private static ConcurrentQueue<ConsoleKey> keys;

        public static GamePadData GetData(int deviceIndex)
        {
            return data;
        }

        // the state of this frame: ButtonsDown are the buttons that were not held in the last one
        public static void SetData(GamePadButtons buttons, float leftX = 0, float leftY = 0, float rightX = 0, float rightY = 0)
        {
            data = new GamePadData
            {
                Buttons = buttons,
                ButtonsDown = buttons & ~data.Buttons,
                AnalogLeftX = leftX,
                AnalogLeftY = leftY,
                AnalogRightX = rightX,
                AnalogRightY = rightY
            };
        }

        // takes one key typed since the last frame; false on Escape or at the end of input
        internal static bool PollKeyboard()
        {
            if (keys == null)
            {
                keys = new ConcurrentQueue<ConsoleKey>();
                new Thread(ReadKeys) { IsBackground = true }.Start();
            }
            GamePadButtons buttons = 0;
            if (keys.TryDequeue(out ConsoleKey key))
            {
                switch (key)
                {
                    case ConsoleKey.Escape: return false;
                    case ConsoleKey.LeftArrow: case ConsoleKey.A: buttons = GamePadButtons.Left; break;
                    case ConsoleKey.UpArrow: case ConsoleKey.W: buttons = GamePadButtons.Up; break;
                    case ConsoleKey.RightArrow: case ConsoleKey.D: buttons = GamePadButtons.Right; break;
                    case ConsoleKey.DownArrow: case ConsoleKey.S: buttons = GamePadButtons.Down; break;
                    default: buttons = GamePadButtons.Cross; break;
                }
            }
            SetData(buttons);
            return true;
        }

        private static void ReadKeys()
        {
            ConsoleKey key;
            do
            {
                if (Console.IsInputRedirected)
                {
                    int c = Console.In.Read();
                    key = c < 0 ? ConsoleKey.Escape : (ConsoleKey)char.ToUpperInvariant((char)c);
                }
                else
                {
                    key = Console.ReadKey(true).Key;
                }
                keys.Enqueue(key);
            }
            while (key != ConsoleKey.Escape);
        }
    }
}

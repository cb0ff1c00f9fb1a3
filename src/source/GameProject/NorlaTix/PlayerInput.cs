using Sce.PlayStation.Core.Input;

namespace NorlaTix
{
    public static class PlayerInput
    {
        // the directions fly the plane, so they are no button here
        private const GamePadButtons Directions = GamePadButtons.Left | GamePadButtons.Up | GamePadButtons.Right | GamePadButtons.Down;

        // true in the frame in which a button other than the four directions goes down
        public static bool AnyButton()
        {
            return (GamePad.GetData(0).ButtonsDown & ~Directions) != 0;
        }
    }
}

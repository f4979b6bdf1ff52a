/*
 * The game's input actions, as Unity generates them from the game's actions asset: the Player
 * map with Move, a Vector2 value from the left stick, and Jump, a button on the space key.
 */
using UnityEngine.InputSystem;

public class JumpJump
{
    public PlayerActions Player { get; } = new PlayerActions();

    public class PlayerActions
    {
        public InputAction Move { get; } = new InputAction("Move", "<Gamepad>/leftStick");
        public InputAction Jump { get; } = new InputAction("Jump", "<Keyboard>/space");

        public void Enable()
        {
            Move.Enable();
            Jump.Enable();
        }

        public void Disable()
        {
            Move.Disable();
            Jump.Disable();
        }
    }
}

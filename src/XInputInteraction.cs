/*
 * Sends rumble to gamepads for three player slots, each holding a left and right motor strength
 * with an end time on the real-time clock. SetVibration sets a slot's motors and returns a handle:
 * the slot number times 100 plus a code for which motors were set. StopVibration with that handle,
 * or with -1, clears the matching motors. Update must run each frame: it zeroes expired motors,
 * then sends the current strengths to the XInput pad at that index and to every Rewired joystick
 * of that player that supports vibration.
 */
using UnityEngine;
using Rewired;


public class XInputInteraction{
    private PlayerVibration[] m_PlayerVibrationArray;
    public XInputInteraction()
    {
        // Slots exist only for player indices 0, 1 and 2; any other EPlayerIndex finds no slot and
        // gets -1.
        int playerCount = 3;
        m_PlayerVibrationArray = new PlayerVibration[playerCount];
        for(int index = 0;index < playerCount;index++)
        {
            m_PlayerVibrationArray[index] = new PlayerVibration((EPlayerIndex)index);
        }
    }
    
    public int SetVibration(float leftMotor,float rightMotor,float duration,EPlayerIndex playindex)
    {
        // With gamepad shake turned off in settings, nothing changes and -1 is returned, which
        // StopVibration treats as stop all.
        if (!Singleton<SaveDataManager>.Instance.GameSettings.EnableGamepadShake)
        {
            return -1;
        }
        int resultIndex = -1;
        if(m_PlayerVibrationArray != null)
        {
            for(int index = 0;index < m_PlayerVibrationArray.Length;index++)
            {
                if(m_PlayerVibrationArray[index].playerIndex == playindex)
                {
                    resultIndex = m_PlayerVibrationArray[index].SetVibration(leftMotor, rightMotor, duration);
                    break;
                }
            }
        }
        return resultIndex;
    }
    
    public void Update()
    {
        if(m_PlayerVibrationArray != null)
        {
            for(int index = 0;index < m_PlayerVibrationArray.Length;index++)
            {
                // Expiry is checked before output, so a motor whose time has passed is sent as 0
                // in the same frame.
                m_PlayerVibrationArray[index].UpdateTime();
                m_PlayerVibrationArray[index].UseVibration();
            }
        }
    }
    
    public void StopVibration(int index = -1)
    {
        if(m_PlayerVibrationArray != null)
        {
            for(int pIndex = 0;pIndex < m_PlayerVibrationArray.Length;pIndex++)
            {
                // Every slot receives the handle, but only the slot whose offset matches reacts;
                // -1 resets both motors in all slots.
                m_PlayerVibrationArray[pIndex].StopVibration(index);
            }
        }
    }
    
    public enum eInputTrigger
    {
        None,
        Left,
        Right,
        All
    }
    
    public class PlayerVibration
    {
        Player _rewiredPlayer;
        
        public PlayerVibration(EPlayerIndex pIndex)
        {
            // If Rewired has too few players, the slot keeps no Rewired player and later drives
            // XInput only.
            if (ReInput.players.playerCount > (int) pIndex)
                _rewiredPlayer = ReInput.players.GetPlayer((int) pIndex);
            playerIndex = pIndex;
        }
        
        public EPlayerIndex playerIndex { get; private set; }
        
        /// <summary>
        /// This offset keeps handles distinct per slot; player 1, for example, gives 100.
        /// </summary>
        private int m_PIndex{ get { return (int)playerIndex * 100;}}
        
        public InputTrigger LeftTrigger = new InputTrigger(eInputTrigger.Left);
        
        public InputTrigger RightTrigger = new InputTrigger(eInputTrigger.Right);
        
        private int GetIndex(eInputTrigger eTrigger){return m_PIndex + (int)eTrigger;}
        
        public int SetVibration(float leftMotor,float rightMotor,float duration)
        {
            eInputTrigger eTrigger = eInputTrigger.None;
            // Both strengths are overwritten even when zero, so passing 0 for one side silences
            // that side at once without touching its end time.
            LeftTrigger.motor = leftMotor;
            RightTrigger.motor = rightMotor;
            if(leftMotor > 0)
            {
                LeftTrigger.endTime = Time.realtimeSinceStartup + duration;
                eTrigger = eInputTrigger.Left;
            }
            if(rightMotor > 0)
            {
                RightTrigger.endTime = Time.realtimeSinceStartup + duration;
                eTrigger = eInputTrigger.Right;
            }
            if(leftMotor > 0 && rightMotor > 0)
            {
                eTrigger = eInputTrigger.All;
            }
            // For player 1, a positive value on both motors gives 100 + 3 = 103; left only gives
            // 101, right only 102, and neither 100.
            return GetIndex(eTrigger);
        }
        
        public void UpdateTime()
        {
            LeftTrigger.UpdateTime();
            RightTrigger.UpdateTime();
        }
        
        public void UseVibration()
        {
            // The slot index is cast numerically to XInputDotNetPure's PlayerIndex, and vibration
            // is sent only if that pad reports connected.
            if (XInputDotNetPure.GamePad.GetState((XInputDotNetPure.PlayerIndex)playerIndex).IsConnected)
            {
                XInputDotNetPure.GamePad.SetVibration((XInputDotNetPure.PlayerIndex)playerIndex, LeftTrigger.motor, RightTrigger.motor);
            }

            if (_rewiredPlayer != null)
            {
                foreach (var joystickController in _rewiredPlayer.controllers.Joysticks)
                {
                    if(!joystickController.supportsVibration)continue;
                    joystickController.SetVibration(LeftTrigger.motor,RightTrigger.motor);
                }
            }
        }
        
        public void StopVibration(int index)
        {
            // A handle with neither motor set (the offset plus 0) matches no branch and stops
            // nothing.
            if(index == GetIndex(eInputTrigger.Left))
            {
                LeftTrigger.Reset();
            }
            else if(index == GetIndex(eInputTrigger.Right))
            {
                RightTrigger.Reset();
            }
            else if(index == GetIndex(eInputTrigger.All) || index == -1)
            {
                LeftTrigger.Reset();
                RightTrigger.Reset();
            }
        }

        public class InputTrigger
        {
            public float motor;
            
            public float endTime;
            
            public InputTrigger(eInputTrigger eTrigger)
            {
                ITrigger = eTrigger;
            }
            public eInputTrigger ITrigger { get; private set; }
            public void UpdateTime()
            {
                // Compares strictly against realtimeSinceStartup, which keeps advancing even when
                // Time.timeScale is 0.
                if(Time.realtimeSinceStartup > endTime)
                {
                    Reset();
                }
            }
            
            public void Reset()
            {
                // Because endTime is zeroed too, the trigger counts as expired on every later
                // update until it is set again.
                motor = endTime = 0;
            }
        }
    }
}

/*
 * The tests press keys through Input.SetKeyInternal or TestWorld and watch the command states that
 * UserInputManager reports to its listeners. They also cover rebinding in the controls menu and
 * the settings file it writes, key prompt components, and vibration with no pad connected. Listen
 * returns a live list of one command's states, in order, so a test can clear it and read it again
 * after more frames. SavedKeys reads the settings file back and returns the key codes bound to one
 * command.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Keys to game commands, key rebinding in the controls menu, key prompts and pad vibration, behind the licence check.</summary>
public class InputTests
{
    private static List<EInputState> Listen(EInGameCommand command)
    {
        var seen = new List<EInputState>();
        // The listener stays registered, so the returned list keeps growing as frames run.
        Singleton<UserInputManager>.Instance.AddButtonStateListoner(s =>
        {
            if (s.InputCommand == command)
            {
                seen.Add(s.InputState);
            }
        });
        return seen;
    }

    private static List<int> SavedKeys(EInGameCommand command)
    {
        // The file is read rather than the in-memory settings, so only what the menu actually
        // saved is seen.
        var saved = XUtil.ReadJDIFromFile<GameSettingSaveData>(Singleton<SaveDataManager>.Instance.GameSettingPath, out bool failed);
        return saved.KeyboardMaps.Find(b => b.CommandEnumInt == (int)command).BindKeyCodes;
    }

    [Fact]
    public void HeldKeyGivesItsCommandPressHoldsRelease()
    {
        BootTests.BootToTitle();
        List<EInputState> potion = Listen(EInGameCommand.Agent_UsePotion);
        var any = new List<InputCommandState>();
        Singleton<UserInputManager>.Instance.AddButtonStateListoner(any.Add);

        Input.SetKeyInternal(KeyCode.O, true);
        Engine.Run(5);
        Input.SetKeyInternal(KeyCode.O, false);
        Engine.Run(3);

        Assert.Equal(EInputState.Press, potion.First());
        Assert.Equal(EInputState.Release, potion.Last());
        // The first state is Press and the last is Release, so a count above three means at least
        // two Holds lie between them.
        Assert.True(potion.Count > 3);
        Assert.All(potion.Skip(1).Take(potion.Count - 2), s => Assert.Equal(EInputState.Hold, s));
        any.Clear();
        // Z is bound to no command here, so no listener hears anything.
        TestWorld.Press(KeyCode.Z);
        Assert.Empty(any);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RebindingInTheControlsMenuMovesTheKeyAndSavesIt()
    {
        BootTests.BootToTitle();
        List<EInputState> right = Listen(EInGameCommand.Agent_Right);
        List<EInputState> attack = Listen(EInGameCommand.Agent_Attack_Interact);
        Singleton<UIManager>.Instance.ShowUI(EMenuType.OptionControlMenu);
        TestWorld.RunUntil(() => Singleton<UIManager>.Instance.IsShowingUI(EMenuType.OptionControlMenu));

        TestWorld.Press(KeyCode.Return); // the first row, Agent_Right (D), waits for a key
        Engine.Run(10);
        TestWorld.Press(KeyCode.J); // Attack's key
        // Return confirms the new key, and Escape then closes the menu; the file checks below show
        // that the binding was saved.
        TestWorld.Press(KeyCode.Return);
        Engine.Run(2);
        TestWorld.Press(KeyCode.Escape);
        TestWorld.RunUntil(() => !Singleton<UIManager>.Instance.IsShowingUI(EMenuType.OptionControlMenu));
        right.Clear();
        attack.Clear();
        // J, now bound to Agent_Right, gives it a press and a release and gives Attack nothing; D
        // adds nothing to Attack.
        TestWorld.Press(KeyCode.J);
        TestWorld.Press(KeyCode.D);

        Assert.Equal(new[] { EInputState.Press, EInputState.Release }, right.Where(s => s != EInputState.Hold));
        Assert.Empty(attack);
        Assert.Equal(new[] { (int)KeyCode.J }, SavedKeys(EInGameCommand.Agent_Right));
        // Attack keeps a single 0, which is KeyCode.None, so a key moved to another command leaves
        // its old command with no key.
        Assert.Equal(new[] { 0 }, SavedKeys(EInGameCommand.Agent_Attack_Interact));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EscapeWhileWaitingForAKeyCancelsOnlyTheWait()
    {
        BootTests.BootToTitle();
        Singleton<UIManager>.Instance.ShowUI(EMenuType.OptionControlMenu);
        TestWorld.RunUntil(() => Singleton<UIManager>.Instance.IsShowingUI(EMenuType.OptionControlMenu));

        TestWorld.Press(KeyCode.Return);
        Engine.Run(10);
        // The first Escape only ends the wait and the menu stays open; the second Escape closes
        // it, and Agent_Right keeps D in the file.
        TestWorld.Press(KeyCode.Escape);
        Engine.Run(2);
        Assert.True(Singleton<UIManager>.Instance.IsShowingUI(EMenuType.OptionControlMenu));
        TestWorld.Press(KeyCode.Escape);
        TestWorld.RunUntil(() => !Singleton<UIManager>.Instance.IsShowingUI(EMenuType.OptionControlMenu));

        Assert.Equal(new[] { (int)KeyCode.D }, SavedKeys(EInGameCommand.Agent_Right));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PromptNamesTheCommandsKey()
    {
        BootTests.BootToTitle();
        var go = new GameObject("Prompt");
        go.SetActive(false);
        var text = go.AddComponent<XTextMeshUGUI>();
        var prompt = go.AddComponent<KeyLayoutTextMesh>();
        prompt.ShowCommand.Add(new KeyLayoutTextMesh.KeyCommandVo { Command = EInGameCommand.Agent_Jump });
        // A hold bar stands under its own command's part of the line, here the second.
        prompt.ShowCommand.Add(new KeyLayoutTextMesh.KeyCommandVo { Command = EInGameCommand.Agent_Attack_Interact });
        prompt.VisibleProcessBar = true;
        prompt.BarInputCommand = EInGameCommand.Agent_Attack_Interact;
        prompt.ProcessDuration = 1f;
        // The bar gets a RectTransform and an Image child before the object is activated, so both
        // exist when the prompt starts.
        prompt.ProcessBar = new GameObject("Bar");
        prompt.ProcessBar.AddComponent<RectTransform>();
        new GameObject("Value").AddComponent<UnityEngine.UI.Image>().transform.SetParent(prompt.ProcessBar.transform);
        go.SetActive(true);

        // Space is the key shown for Agent_Jump, so the text begins with its sprite tag.
        Assert.StartsWith("<sprite name=Space>", text.text);
        Assert.True(prompt.ProcessBar.transform.position.x > 0f);

        // A prompt that is gone no longer follows the input device.
        var layout = new GameObject("Layout");
        layout.SetActive(false);
        var label = new GameObject("Text").AddComponent<XTextMeshUGUI>();
        label.transform.SetParent(layout.transform);
        layout.AddComponent<CommandLayout>().InputCommand.Add(new CommandLayout.KeyCommandVo { Command = EInGameCommand.UI_Confirm });
        layout.SetActive(true);
        string shown = label.text;
        Object.Destroy(layout);
        // Destroy takes effect at the end of the frame, so a step runs before ChangeInput is
        // dispatched; the unchanged label shows the layout no longer updates it.
        Engine.Step();
        EventManager.Dispatch(EEventComamnd.ChangeInput, EInputDevice.XBOX);
        Assert.Equal(shown, label.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void VibrationWithNoPadIsHarmless()
    {
        BootTests.BootToTitle();
        Singleton<SaveDataManager>.Instance.GameSettings.EnableGamepadShake = true;

        int handle = Singleton<UIManager>.Instance.UIInputSystem.XInteraction.SetVibration(0.3f, 0.3f, 0.3f, EPlayerIndex.One);
        Engine.Run(30);

        // With no pad connected, the call still returns 3 as its handle, and the current device
        // stays Keyboard after thirty frames.
        Assert.Equal(3, handle);
        Assert.Equal(EInputDevice.Keyboard, Singleton<UserInputManager>.Instance.currentInput);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DoConsumesTheCommandAndForceReleaseLetsHeldOnesGo()
    {
        BootTests.BootToTitle();
        Singleton<UserInputManager>.Instance.AddButtonStateListoner(s =>
        {
            if (s.InputCommand == EInGameCommand.Agent_UsePotion && s.InputState == EInputState.Press)
            {
                // This listener is added before Listen's, and its Do turns the Press into None
                // before the later listener records it; the frames after that still report Hold.
                s.Do();
            }
        });
        List<EInputState> potion = Listen(EInGameCommand.Agent_UsePotion);

        Input.SetKeyInternal(KeyCode.O, true);
        Engine.Run(3);
        Assert.Equal(new[] { EInputState.None, EInputState.Hold, EInputState.Hold }, potion);
        potion.Clear();
        Singleton<UserInputManager>.Instance.ForceReleaseAllInputCommand(); // as GameManager does on pause
        // ForceReleaseAllInputCommand reports Release for the held command at once, before the key
        // itself is let go.
        Assert.Equal(new[] { EInputState.Release }, potion);
        Input.SetKeyInternal(KeyCode.O, false);
        Assert.Empty(Engine.Exceptions);
    }
}

/*
 * Runs one three-line dialogue through each of three drivers and checks the TextBox paging, the
 * pause and the cleanup. The loop boots a fresh scene for each kind: 0 is a DialogueTrigger fired
 * by a CollisionEnterSwitch at x -5, 1 is a DialogueOnCollision, and 2 is a DialogueOnInteraction.
 * Kinds 1 and 2 use the trigger sphere on the dialogue object at x 5. Switch and Walk come from
 * SwitchTests through the static using.
 */
using UnityEngine;
using Xunit;
using static SwitchTests;

public class DialogueTests
{
    // a switch's DialogueTrigger, walking into a DialogueOnCollision, or middle-clicking in a DialogueOnInteraction
    // opens the text box; E advances the lines ([DESC] ones in italics without name and portrait); the game is
    // paused until the last line, then the box hides and the DialogueOn* object is gone.
    [Fact]
    public void DialogueShowsItsLinesUntilFinished()
    {
        var portrait = new Sprite("Ja");
        foreach (int kind in new[] { 0, 1, 2 })
        {
            Component driver = null;
            Scenes.Boot(() =>
            {
                var go = Scenes.Obj("Dialogue", new Vector3(5, 0, 0));
                var sphere = go.AddComponent<SphereCollider>();
                sphere.isTrigger = true;
                // Kind 2 is cast to Component so that the conditional has one type for all three
                // branches.
                driver = kind == 0 ? go.AddComponent<DialogueTrigger>() : kind == 1 ? go.AddComponent<DialogueOnCollision>() : (Component)go.AddComponent<DialogueOnInteraction>();
                Host.SetField(driver, "characterName", "Ja");
                Host.SetField(driver, "characterPortrait", portrait);
                Host.SetField(driver, "textFile", new TextAsset("Hello, bee.\n[DESC]The queen sleeps.\nGoodbye."));
                if (kind == 0)
                {
                    // For kind 0 the driver sits at x 5 and is reached only through the switch at
                    // x -5.
                    Switch<CollisionEnterSwitch>(new Vector3(-5, 0, 0), (Trigger)driver);
                }
            });
            var box = Object.FindObjectOfType<TextBox>();
            var player = Object.FindObjectOfType<Player>();
            // The player walks to whichever object starts this kind's dialogue.
            Walk(new Vector3(kind == 0 ? -5 : 5, 0, 0));
            // The middle button is held only for kind 2, where interacting opens the box; for the
            // other kinds it stays released.
            Host.SetMouseButton(2, kind == 2);
            Host.Step(Scenes.Frame, 2);

            Assert.True(box.transform.Find("Underlay").gameObject.activeSelf && player.CinematicActive);
            Assert.Equal(0, Time.timeScale);
            Assert.Equal("Hello, bee.", box.dialogue.text);
            Assert.True(box.characterName.text == "Ja" && box.characterName.enabled && box.characterPortrait.gameObject.activeSelf);
            Kit.Press(KeyCode.E);
            // The [DESC] marker is removed and the line is wrapped in italic tags, and the name
            // and portrait are hidden; the next ordinary line shows them again.
            Assert.Equal("<i>The queen sleeps.</i>", box.dialogue.text);
            Assert.False(box.characterName.enabled || box.characterPortrait.gameObject.activeSelf);
            Kit.Press(KeyCode.E);
            Assert.Equal("Goodbye.", box.dialogue.text);
            Assert.True(box.characterName.enabled && box.characterPortrait.gameObject.activeSelf);
            Kit.Press(KeyCode.E);

            Assert.False(box.transform.Find("Underlay").gameObject.activeSelf || player.CinematicActive);
            Assert.Equal(1, Time.timeScale);
            // Unity makes destroyed components compare equal to null, so the DialogueTrigger must
            // survive while both DialogueOn* drivers are destroyed.
            Assert.Equal(kind == 0, driver != null);
        }
    }
}

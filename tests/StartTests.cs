/*
 * Runs Program.Main on a scripted console session and checks the printed screen dumps. These
 * include the fuel labels before and after a race starts, the default Gang Challenge mode name,
 * the error line for an unknown command and the switch to World.
 */
using System;
using System.IO;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void TypedSessionPlaysFromTheLoadingScreenToARace()
    {
        // Console.Out is restored in finally so that later tests do not write into this
        // StringWriter.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetIn(new StringReader("LoadGarage.OnMouseDown\nframes 2\nLevelSelect.showLevelSelect\nframes 20\nui\nNoSuch.Method\n"
            + "LevelSelect.SelectMarkedMan\nLevelSelect.StartGame\nframes 30\nui\n"));
        Console.SetOut(output);
        try { Program.Main(); }
        finally { Console.SetOut(console); }

        string screen = output.ToString();
        Assert.Contains("  Fuel \"5/10\"", screen);
        Assert.Contains("LevelSelectUI\n", screen);
        // Before Marked Man is chosen, the opened level select shows Gang Challenge: Street Kings
        // as its mode.
        Assert.Contains("    ModeName \"Gang Challenge: Street Kings\"", screen);
        Assert.Contains("error: unknown command or type: NoSuch.Method", screen);
        Assert.Contains("scene World", screen);
        Assert.Contains("  Fuel \"4/10\"", screen);
        // Main returns once input runs out, and the World scene it left stays loaded for
        // inspection, with only blocks 0 and 1 active.
        Race race = Find<Race>();
        Assert.True(race.Blocks[0].gameObject.activeSelf && race.Blocks[1].gameObject.activeSelf);
        Assert.False(race.Blocks[2].gameObject.activeSelf);
    }
}

/*
 * Each test gets a fresh ConnectIQ instance, since xUnit builds the class once per test. The
 * constructor sets up that instance on a free loopback port with a passcode, a key and a count of
 * two labels. It adds a handler that records each fired trigger index, then enables it. Tests post
 * form bodies through Http.Send and compare the status and text with what they expect. Most tests
 * end with Disable so the listener gives its port up again.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using Crestron.SimplSharp;
using Xunit;

public class ConnectIQTests
{
    readonly ushort port = Http.FreePort();
    readonly List<ushort> fired = new List<ushort>();
    readonly Zenvatix.SimplSharp.ConnectIQ.ConnectIQ ciq = new Zenvatix.SimplSharp.ConnectIQ.ConnectIQ();

    public ConnectIQTests()
    {
        ciq.ServerPort = port;
        ciq.Passcode = "1234";
        ciq.LicenceKey = "NOT-A-KEY";
        ciq.Count = 2;
        ciq.SetLabel(1, new SimplSharpString("Lights On"));
        ciq.SetLabel(2, new SimplSharpString("Blinds"));
        // A third label is set although Count is 2; UpdateAnswersCountedLabels expects it to be
        // left out of the /update answer.
        ciq.SetLabel(3, new SimplSharpString("Not Counted"));
        // Records args.Index for every trigger, so a test can check which trigger fired, or that
        // none did.
        ciq.OnTrigger += (sender, args) => fired.Add(args.Index);
        ciq.Enable();
    }

    [Fact]
    public void TriggerFiresOnTrigger()
    {
        // The expected body echoes the trigger number, and fired must then hold exactly 2.
        Assert.Equal((200, "Trigger=2"), Http.Send(port, "/trigger", "Passcode=1234&Trigger=2"));
        Assert.Equal(new ushort[] { 2 }, fired);
        ciq.Disable();
    }

    [Fact]
    public void UpdateAnswersCountedLabels()
    {
        // Spaces in labels come back percent-encoded as %20, and the third label, beyond Count, is
        // absent.
        Assert.Equal((200, "Label1=Lights%20On&Label2=Blinds"), Http.Send(port, "/update", "Passcode=1234"));
        ciq.Disable();
    }

    [Fact]
    public void RefusesWrongPasscodeNoBodyUnknownPathAndBadTrigger()
    {
        Assert.Equal(401, Http.Send(port, "/trigger", "Passcode=4321&Trigger=2").Item1);
        // A null body makes Http.Send issue a GET with no content, for which the test expects 418.
        Assert.Equal(418, Http.Send(port, "/trigger", null).Item1);
        Assert.Equal(404, Http.Send(port, "/other", "Passcode=1234&Trigger=2").Item1);
        // A non-numeric Trigger is expected to give 400; none of these four refused requests may
        // reach OnTrigger.
        Assert.Equal(400, Http.Send(port, "/trigger", "Passcode=1234&Trigger=abc").Item1);
        Assert.Empty(fired);
        ciq.Disable();
    }

    [Fact]
    public void DisableStopsAndEnableServesAgain()
    {
        ciq.Disable();
        // With the listener closed the connection is refused, which HttpClient raises as
        // HttpRequestException.
        Assert.Throws<HttpRequestException>(() => Http.Send(port, "/update", "Passcode=1234"));
        ciq.Enable();
        Assert.Equal(200, Http.Send(port, "/update", "Passcode=1234").Item1);
        ciq.Disable();
    }

    [Fact]
    public void TrialServesUntilItExpires()
    {
        Assert.Equal(200, Http.Send(port, "/update", "Passcode=1234").Item1);

        // Calls the non-public OnTrialExpired by reflection, passing null as its single argument.
        typeof(Zenvatix.SimplSharp.ConnectIQ.ConnectIQ).GetMethod("OnTrialExpired", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ciq, new object[] { null });
        Assert.Throws<HttpRequestException>(() => Http.Send(port, "/update", "Passcode=1234"));

        // After expiry, Enable is still expected to leave the server down, so this test ends
        // without Disable.
        ciq.Enable();
        Assert.Throws<HttpRequestException>(() => Http.Send(port, "/update", "Passcode=1234"));
    }
}

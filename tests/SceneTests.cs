/*
 * Checks scene behaviour that needs no content loaded: the loader spinning while the progress bar
 * shows, hover scaling on a user card and on LiveTvButton with its hover panel, and the login
 * panel clearing on reopen.
 */
using UnityEngine;
using Xunit;

public class SceneTests : PlayerTest
{
    [Fact]
    public void TheSpinnerTurnsWhileTheProgressBarShows()
    {
        Run("open ProgressBar");
        Transform loader = GameObject.Find("Loader").transform;
        float angle = loader.localEulerAngles.z;
        Run("wait 0.1");
        Assert.NotEqual(angle, loader.localEulerAngles.z);
    }

    [Fact]
    public void HoverScalesCardsAndButtonsAndShowsTheHoverPanel()
    {
        Run("login " + Url + " demo demo");
        WaitForOutput("[toast] User added");
        // A fresh run on the same folder shows the added user as a card.
        Start();
        Transform card = GameObject.Find("UserCard(Clone)").transform;
        // Pointer exit, down and up must each undo the 1.1 hover scale.
        foreach (string leave in new[] { "exit", "down", "up" })
        {
            Run("enter UserCard(Clone)");
            Assert.Equal(1.1f, card.localScale.x);
            Run(leave + " UserCard(Clone)");
            Assert.Equal(1f, card.localScale.x);
        }

        Run("user 1");
        WaitFor(() => GameObject.Find("LiveTvButton") != null);
        Transform button = GameObject.Find("LiveTvButton").transform;
        foreach (string leave in new[] { "exit", "down", "up" })
        {
            Run("enter LiveTvButton");
            Assert.Equal(1.1f, button.localScale.x);
            Assert.NotNull(GameObject.Find("LiveTvHoverPanel"));
            Run(leave + " LiveTvButton");
            Assert.Equal(1f, button.localScale.x);
            Assert.Null(GameObject.Find("LiveTvHoverPanel"));
        }
    }

    [Fact]
    public void ReopeningTheLoginPanelEmptiesItsFields()
    {
        Run("login " + Url + " demo wrong");
        WaitForOutput("[toast] Invalid username or password");
        // A failed login leaves the fields filled; only closing and reopening the panel clears
        // them.
        Assert.Equal("demo", Scene.User.text);
        Run("close LoginPanel", "open LoginPanel");
        Assert.Equal(new[] { "", "", "" }, new[] { Scene.Url.text, Scene.User.text, Scene.Password.text });
    }
}

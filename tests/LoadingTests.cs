/*
 * Loads the Loading scene and checks that its TutorialManager becomes the singleton, that pressing
 * Play swaps the button for the spinner and plays its sound, and that two frames later Garage is
 * the loaded scene.
 */
using UnityEngine;
using Xunit;

public class LoadingTests : GameTest
{
    [Fact]
    public void PlayShowsTheSpinnerAndLoadsTheGarage()
    {
        Load("Loading");
        Assert.Same(Find<TutorialManager>(), TutorialManager.instance);
        Assert.True(TutorialManager.instance.T_TextA.IsVisible);

        LoadGarage loading = Find<LoadGarage>();
        loading.OnMouseDown(null, null);
        Assert.False(loading.Play.IsVisible);
        Assert.True(loading.Loading.IsVisible);
        Assert.True(loading.Button.isPlaying);

        Engine.Step(2);
        Assert.Equal("Garage", Engine.loadedScene);
        Assert.Same(Find<Garage>(), Garage.instance);
    }
}

/*
 * Checks single game components against the engine imitation. Each test makes an object through
 * Make, moves the game on with Run commands and asserts on state the engine keeps, such as
 * transforms, active flags, audio sources, mesh data and log lines. Make runs the object's
 * construction and setup inside Engine.Build and returns the wanted component, so the tests start
 * from objects set up as a scene would hold them.
 */
using System.Linq;
using PaperRockScissors;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : GameTest
{
    /// <summary>Makes an object as a scene holds it: its inspector values set before it wakes.</summary>
    static T Make<T>(string name, System.Action<T> inspector, params System.Type[] components) where T : Component
    {
        T component = null;
        Engine.Build(() =>
        {
            // T must be one of the listed types, or one that a listed type requires through
            // RequireComponent; otherwise GetComponent gives null, and the inspector receives
            // null.
            component = new GameObject(name, components).GetComponent<T>();
            inspector(component);
        });
        return component;
    }

    [Fact]
    public void TheSoundManagerIsKeptPlaysOneSoundAtATimeAndWarnsOfUnknownNames()
    {
        // The instance is taken before loading MainMenu, so the Same check below shows that the
        // manager survives a scene load.
        audioManager sounds = audioManager.instance;
        Run("load MainMenu");
        Assert.Same(sounds, audioManager.instance);
        Assert.NotNull(Shown("audioManager"));
        // A second manager made later is gone after a short wait, and instance still points at the
        // first one.
        Make<audioManager>("late", a => a.Sounds = new Sound[0], typeof(audioManager));
        Run("wait 0.02");
        Assert.Null(Shown("late"));
        Assert.Same(sounds, audioManager.instance);

        Sound click = sounds.Sounds[0], page = sounds.Sounds[1];
        Assert.Same(sounds.gameObject, page.source.gameObject);
        Assert.Equal((page.clip, page.pitch, page.volume, page.isLoop), (page.source.clip, page.source.pitch, page.source.volume, page.source.loop));
        // Playing click after page leaves only click playing, so starting a sound stops the one
        // before it.
        sounds.Play("page");
        sounds.Play("click");
        Assert.Equal((true, false), (click.source.isPlaying, page.source.isPlaying));
        // An unknown name only logs a warning; the sound already playing keeps playing.
        sounds.Play("nothing");
        Assert.Contains("Warning: Sound: nothing not found!", Log);
        Assert.True(click.source.isPlaying);
    }

    [Fact]
    public void CtrlSlashPlaysTheHintOnceAndSetsIsReal()
    {
        // Slash without Ctrl leaves isReal false. The hint line appears once across both Ctrl
        // presses, so the second press does not replay it.
        Run("key Slash");
        Assert.False(Constants.isReal);
        Run("key Slash ctrl");
        Assert.True(Constants.isReal);
        Run("key Slash ctrl");
        Assert.Single(Log.Split('\n'), l => l == "Playing UI sound hint");
    }

    [Fact]
    public void TheSliderFillShowsOnlyAboveTheThreshold()
    {
        // Built with a RectTransform, so the cast to RectTransform in the setup succeeds.
        var fill = new GameObject("fill", typeof(RectTransform));
        Slider slider = Make<Slider>("slider", s =>
        {
            s.fillRect = (RectTransform)fill.transform;
            s.GetComponent<SliderFiller>().threshold = 0.1f;
        }, typeof(Slider), typeof(SliderFiller));
        Run("wait 0.02");
        // With threshold 0.1 and a starting value of 0 the fill is hidden, 0.5 shows it, and
        // exactly 0.1 hides it again, so the value must be strictly above the threshold.
        Assert.False(fill.activeSelf);
        slider.value = 0.5f;
        Run("wait 0.02");
        Assert.True(fill.activeSelf);
        slider.value = 0.1f;
        Run("wait 0.02");
        Assert.False(fill.activeSelf);
    }

    [Fact]
    public void RotationTurnsAboutSixtyStepsASecondUntilStopped()
    {
        // With zRotation 1, one second gives about 60 degrees, that is, one degree a step at about
        // 60 steps a second.
        rotation r = Make<rotation>("wheel", w => w.zRotation = 1, typeof(rotation));
        Run("wait 1");
        Assert.InRange(r.transform.localEulerAngles.z, 58, 62);
        r.clickOn();
        Run("wait 0.5");
        Assert.InRange(r.transform.localEulerAngles.z, 88, 92);
        r.clickOff();
        float stopped = r.transform.localEulerAngles.z;
        Run("wait 0.5");
        Assert.Equal(stopped, r.transform.localEulerAngles.z);
        r.clickOn();
        Run("wait 0.5");
        Assert.InRange(r.transform.localEulerAngles.z - stopped, 28, 32);
        // Deactivating the object stops the turn as clickOff does, and reactivating it resumes at
        // the same rate: about 30 degrees in half a second.
        r.gameObject.SetActive(false);
        stopped = r.transform.localEulerAngles.z;
        Run("wait 0.5");
        Assert.Equal(stopped, r.transform.localEulerAngles.z);
        r.gameObject.SetActive(true);
        Run("wait 0.5");
        Assert.InRange(r.transform.localEulerAngles.z - stopped, 28, 32);
    }

    [Fact]
    public void EachEnableAddsARandomTurnOnTheChosenAxes()
    {
        // The setup deactivates the object, so the SetActive(true) below is the enable under test;
        // only z is chosen, so x and y stay 0.
        randomParticleRotation r = Make<randomParticleRotation>("sparks", p => { p.z = true; p.gameObject.SetActive(false); }, typeof(randomParticleRotation));
        r.gameObject.SetActive(true);
        Vector3 first = r.transform.localEulerAngles;
        Assert.InRange(first.z, 0, 360);
        Assert.Equal((0f, 0f), (first.x, first.y));
        r.gameObject.SetActive(false);
        r.gameObject.SetActive(true);
        Assert.NotEqual(first.z, r.transform.localEulerAngles.z);
        // The second enable adds to z instead of replacing it, so the new value lies between
        // first.z and first.z + 360.
        Assert.InRange(r.transform.localEulerAngles.z, first.z, first.z + 360);
    }

    [Fact]
    public void ReverseNormalsFlipsTheMeshAndGivesItToTheCollider()
    {
        // Each normal's components sum to 1, so a sum of -1 afterwards shows that every normal was
        // negated.
        var mesh = new Mesh { normals = new[] { new Vector3(0, 0, 1), new Vector3(0, 1, 0), new Vector3(1, 0, 0) } };
        mesh.SetTriangles(new[] { 0, 1, 2 }, 0);
        mesh.SetTriangles(new[] { 2, 0, 1 }, 1);
        ReverseNormals flip = Make<ReverseNormals>("room", r => r.GetComponent<MeshFilter>().mesh = mesh, typeof(ReverseNormals), typeof(MeshCollider));
        Run("wait 0.02");
        Assert.Equal(new[] { -1f, -1f, -1f }, mesh.normals.Select(n => n.x + n.y + n.z));
        // Each triangle has its first two indices swapped, reversing its winding: {0,1,2} becomes
        // {1,0,2} and {2,0,1} becomes {0,2,1}.
        Assert.Equal(new[] { 1, 0, 2 }, mesh.GetTriangles(0));
        Assert.Equal(new[] { 0, 2, 1 }, mesh.GetTriangles(1));
        Assert.Same(mesh, flip.GetComponent<MeshCollider>().sharedMesh);
    }

    [Fact]
    public void TheMouseOverATouchControlSetsIsEnter()
    {
        // No SpriteRenderer is added, so the collider keeps its default 1-by-1 box centred on
        // (300,300).
        Make<TouchControl>("pet", t => t.transform.position = new Vector3(300, 300, 0), typeof(BoxCollider2D), typeof(TouchControl));
        Run("tap 300 300");
        Assert.True(PetControl.isEnter);
        Run("tap -300 -300");
        Assert.False(PetControl.isEnter);
    }
}

using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialRuleTests : RuleTest
{
    static string Speech()
    {
        return GameObject.Find("Speech").GetComponent<Text>().text;
    }

    [Fact]
    public void StepsOutOfRangeWrapToTheStart()
    {
        StartGame(2);
        TutorialController tutorial = GameObject.Find("Tutorial").GetComponent<TutorialController>();
        tutorial.Back();
        tutorial.Forward();
        Run("frames 20");
        Assert.StartsWith("I am", Speech());
        Run("send Tutorial SetStep 57");
        Run("frames 20");
        Assert.StartsWith("Hello", Speech());
    }

    [Fact]
    public void TimedStepAdvancesOnlyOnItsOwnStep()
    {
        StartGame(2);
        Run("send Tutorial SetStep 9");
        Run("frames 240");
        Assert.StartsWith("Now you", Speech());
        Run("send Tutorial SetStep 9");
        Run("frames 100");
        Run("send Tutorial SetStep 3");
        Run("frames 200");
        Assert.Contains("is an awesome sandbox", Speech());
    }
}

/*
 * GameManager.NumberToTime writes whole seconds as minutes and two-digit seconds, letting the
 * minutes exceed 59.
 */
using Xunit;

public class NumberToTimeTests
{
    [Theory]
    [InlineData(125, "2:05")]
    [InlineData(3600, "60:00")]
    [InlineData(0, "0:00")]
    public void FormatsSecondsAsMinutesAndTwoDigitSeconds(int seconds, string expected)
    {
        Assert.Equal(expected, GameManager.NumberToTime(seconds));
    }
}

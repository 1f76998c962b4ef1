namespace SelriNo.Tests;

/// <summary>A1, A2: the landing page.</summary>
public class StartTests
{
    [Fact]
    public async Task DefaultPageShowsThatNoDatabaseAnswers()
    {
        using var site = new Site();
        var html = await site.GetTextAsync("Default.aspx");
        Assert.Contains("<span id=\"lblcompany\">Please Connect Proper Database</span>", html);
    }
}

/*
 * Points the range URL in the game settings at a local RangeServer, creating the settings object
 * first if none exists, then checks that CheckHIBP returns a listed password's count and 0 for an
 * unlisted one.
 */
using PwnedPasswords;
using Xunit;

public class PasswordAnalyzerTests
{
    [Fact]
    public void CheckHIBPReturnsTheCountOfListedPasswordsAndZeroOtherwise()
    {
        using (var server = new RangeServer(0))
        {
            (GameConfiguration.GameSettings.GameConfig ??= new GameConfiguration.GameSettings()).PWNED_PASSWORDS_RANGE_URL = server.BaseUrl + "/range/";
            Assert.Equal(10434004, PasswordAnalyzer.CheckHIBP("password"));
            Assert.Equal(0, PasswordAnalyzer.CheckHIBP("not in the list 7f3a"));
        }
    }
}

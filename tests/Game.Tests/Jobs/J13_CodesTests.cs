/*
 * Checks the code field in settings. The field is hidden until a fixed sequence of toggle clicks
 * reveals it. Codes are then typed, and each result is read from the generic message: a gem code
 * pays once whatever its letter case, a tavern code is refused while the tavern is closed, and
 * other codes show the device id, set test mode and turn on the developer panel. Last, the game
 * epoch is fixed and the Like offer bought, so the codes dialog lists and shares the code
 * GetRandomCode(0) picks.
 */
using UnityEngine;
using Xunit;

namespace Jobs
{
    public class J13_CodesTests
    {
        const string Msg = "DLG_GenericMessage/TXT_Text = ";

        [Fact]
        public void SecretTapsShowTheCodeFieldCodesPayOnceDeveloperCodesWorkAndCodesCanBeShared()
        {
            using (GameRunner run = GameRunner.BootPastTutorial())
            {
                Game game = run.Game;
                string o = run.Run("click BTN_Menu", "wait 1", "click BTN_Settings", "wait 1", "show");
                // Before the toggle sequence the field is not in the dump at all.
                Assert.DoesNotContain("INPUT_Code", o);
                foreach (string toggle in new[] { "ScreenShake", "BannerNotif", "Power", "BannerNotif", "Power", "BannerNotif", "ScreenShake", "ScreenShake", "ScreenShake" })
                    run.Run("click TGL_" + toggle);
                Assert.Contains("input  UI/DialogBoxManager/DLG_Settings/INPUT_Code = \"\"", run.Run("show"));

                Assert.Contains(Msg + "\"You got 10 Gems!\"", run.Run("set INPUT_Code freesoda", "show"));
                // The same code in capitals counts as already used, so matching ignores case.
                Assert.Contains(Msg + "\"This code has already been used!\"", run.Run("click BTN_OK", "set INPUT_Code FREESODA", "show"));
                Assert.Contains(Msg + "\"You need to unlock the tavern before using this code.\"", run.Run("click BTN_OK", "set INPUT_Code 2SPOOKY4ME", "show"));
                Assert.Contains("DLG_GenericMessage/TXT_Title = \"Device Id\"", run.Run("click BTN_OK", "set INPUT_Code CHAID", "show"));
                Assert.Contains(Msg + "\"Test mode set to True\"", run.Run("click BTN_OK", "set INPUT_Code ADTEST", "show"));
                run.Run("click BTN_OK", "set INPUT_Code DVLMD", "wait 1");
                // Only the first code paid gems: 10 in all.
                Assert.Equal(10f, game.Resources[1].Amount);

                // Back on the world page the developer panel shows.
                o = run.Run("click DLG_Settings/BTN_Close", "click BTN_Resume", "wait 1", "show");
                // The developer code's effect shows as this panel in the world UI.
                Assert.Contains("UI/UIGame/DVLMD/BTN_Scraps", o);

                // Liking unlocks a code; the codes dialog lists it and shares it.
                // A game started on 2024-01-01 draws code 2 first; the first item shows it.
                game.Stats.GameEpoch = new System.DateTime(2024, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                run.Run("click BTN_Offers", "wait 1", "click Tech_Like(Clone)/BTN_Buy", "click TAB_Offers/BTN_Close");
                o = run.Run("click BTN_Codes", "wait 1", "show");
                string code = game.Technology.GetCodeName(game.Technology.GetRandomCode(0));
                Assert.Equal("COINAGE", code);
                Assert.Contains("DLG_Codes/CodeItem(Clone)/TXT_Code = \"" + code + "\"", o);
                // The first code item holds the same code its text shows.
                Assert.Equal(code, Object.FindObjectOfType<DLG_Codes>().CodeItems[0].Item);
                // Sharing must put the code into the text of the share message.
                Assert.Contains("putExtra(null, \"Use code " + code + " for ", run.Run("click BTN_Share"));
            }
        }
    }
}

using System;
using System.Windows.Forms;
using Xunit;

namespace TFT.Tests
{
    public class MainFormTests : StandIns
    {
        [Fact]
        public void KeyGateRefusesKeysThatWereNotGenerated()
        {
            // The form lives on the Ui thread; every read and write goes through Invoke.
            var form = (MainForm)Ui.Invoke(new Func<MainForm>(() => { var shown = new MainForm(); shown.Show(); return shown; }));
            Func<string, string> text = name => (string)form.Invoke(new Func<string>(() => form.Controls[name].Text));
            // BeginInvoke, because the handler waits inside a modal box until CloseMessageBoxes
            // shuts it.
            Action<string> click = name => form.BeginInvoke(new Action(() => ((Button)form.Controls[name]).PerformClick()));
            WaitFor(() => text("lblStatus") == MainForm.messagesLanguage["keyRequired"]);

            // An empty key is refused before any link exists.
            click("btnEnterKey");
            WaitFor(() => Shown.Count == 1);
            click("btnGetKey");
            WaitFor(() => text("txtLink").StartsWith(Url + "/s/"));
            form.Invoke(new Action(() => form.Controls["txtKey"].Text = "not the generated key"));
            click("btnEnterKey");
            WaitFor(() => Shown.Count == 2);

            Assert.Equal(new[] { MainForm.messagesLanguage["errKeyIncorrect"], MainForm.messagesLanguage["errKeyIncorrect"] }, Shown);
            Assert.Equal(MainForm.messagesLanguage["keyRequired"], text("lblStatus"));
            // After two refusals the key controls stay enabled.
            Assert.True((bool)form.Invoke(new Func<bool>(() => form.Controls["btnEnterKey"].Enabled)));
            form.Invoke(new Action(form.Close));
        }
    }
}

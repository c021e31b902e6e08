/*
 * Runs the external form designer in a real Mono process through a DesignerSession and checks what
 * comes back over the protocol. Each step is queued on the protocol thread with Fire, then the
 * test blocks on Next for the first event of the expected type. So the usual order is: open a
 * form, request an update, read the structure update. The tests cover the initial load, adding a
 * toolbox item, an unknown control type reported as an error, and a start with the wrong argument
 * count.
 */
using System.Diagnostics;
using System.Linq;
using Host.Jobs;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Tests
{
  public class DesignerJobsTests
  {
    [Fact]
    public void Load_SendsInitializeComponentAndFields()
    {
      using var session = new DesignerSession();
      var form = session.Open(DesignerSession.SampleForm());
      // The update request is queued on the protocol thread; its answer arrives as an event that
      // Next picks up.
      session.Fire(() => form.RequestUpdate.Fire(true));
      var update = session.Next<DesignerStructureUpdate>();
      // The generated InitializeComponent text includes both the control creation and its property
      // assignments from the sample form.
      Assert.Contains("this.button1 = new System.Windows.Forms.Button();", update.InitializeComponent);
      Assert.Contains("this.textBox1.Location = new System.Drawing.Point(12, 60);", update.InitializeComponent);
      Assert.Contains("\"button1\"", update.Fields);
      Assert.Contains("\"textBox1\"", update.Fields);
    }

    [Fact]
    public void Edit_ToolboxItemAddedToForm_ComesBackAsChangedElement()
    {
      using var session = new DesignerSession();
      var form = session.Open(DesignerSession.SampleForm());
      session.Fire(() => form.RequestUpdate.Fire(true));
      // The first update is drained so that the next one read is the one caused by the edit.
      session.Next<DesignerStructureUpdate>();
      session.Fire(() => form.SelectedToolboxItem.Value = "System.Windows.Forms.Label");
      // The forced add places the selected Label on Form1, which comes back as label1 in
      // InitializeComponent and as the only affected element.
      session.Fire(() => form.TestModel.ForceAddElementToSurface.Fire("Form1"));
      var update = session.Next<DesignerStructureUpdate>();
      Assert.Contains("this.label1 = new System.Windows.Forms.Label();", update.InitializeComponent);
      Assert.Contains("this.Controls.Add(this.label1);", update.InitializeComponent);
      Assert.Equal(new[] { "label1" }, update.ChangedElements.AffectedElements);
    }

    [Fact]
    public void Errors_UnknownControlType_IsReportedNotACrash()
    {
      using var session = new DesignerSession();
      var form = session.Open(DesignerSession.SampleForm("Acme.Controls.FancyBox"));
      // Opening alone produces this error; no update request is needed.
      var error = session.Next<ExternalException>();
      Assert.Contains("Acme.Controls.FancyBox", error.Message);
      // A second form opened in the same session still loads, so the designer process survives the
      // failed one.
      var good = session.Open(DesignerSession.SampleForm());
      session.Fire(() => good.RequestUpdate.Fire(true));
      Assert.Contains("button1", session.Next<DesignerStructureUpdate>().InitializeComponent);
    }

    [Fact]
    public void WrongStart_WrongArgumentCount_PrintsMessageAndExitsWithOne()
    {
      using var session = new DesignerSession();
      // Three extra arguments give the designer the wrong count; standard output is redirected so
      // its message can be read.
      var startInfo = new ProcessStartInfo("mono", $"\"{WinFormsDesignerJob.DesignerExe()}\" 1 2 3") { UseShellExecute = false, RedirectStandardOutput = true };
      // The session is used here only for its display, which the designer process is started with.
      startInfo.Environment["DISPLAY"] = session.Display;
      using var designer = Process.Start(startInfo)!;
      var output = designer.StandardOutput.ReadToEnd();
      designer.WaitForExit();
      Assert.Equal("wrong args count", output.Trim());
      Assert.Equal(1, designer.ExitCode);
    }
  }
}

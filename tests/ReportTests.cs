/*
 * Drives the library's public types through xUnit. The assembly attributes are read back, and the
 * report dialog is shown and its named controls are checked. Message boxes and the modal
 * screenshot viewer are closed by a polling timer, because the clicks that open them block until
 * they close. The tests capture a red marker form from the live desktop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: BrateNixUpdateable("Tested product", 7, true)]
[assembly: ZalrozoDTUpdateable(@"\\updates\tested", 30, false)]

public class ReportTests
{
	[Fact]
	public void AssemblyAttributesReadBackAsDeclared()
	{
		BrateNixUpdateable product = (BrateNixUpdateable)Attribute.GetCustomAttribute(typeof(ReportTests).Assembly, typeof(BrateNixUpdateable));
		Assert.Equal("Tested product", product.Product);
		Assert.Equal(7, product.Build);
		Assert.True(product.Checksum);

		ZalrozoDTUpdateable update = (ZalrozoDTUpdateable)Attribute.GetCustomAttribute(typeof(ReportTests).Assembly, typeof(ZalrozoDTUpdateable));
		Assert.Equal(@"\\updates\tested", update.SavePath);
		Assert.Equal(30, update.UpdateInterval);
		Assert.False(update.IsUpdate);
	}

	[Fact]
	public void ReportDialogShowsTheErrorAndCancelClosesIt()
	{
		Exception exception = Thrown();
		// Controls["name"] finds only direct children by Name, so these lookups need the controls
		// placed directly on the form.
		ErrorReportForm form = new ErrorReportForm("Tested product 2.0", exception, "custom data");
		form.Show();

		Assert.Equal("Tested product 2.0", form.Controls["m_ctlProduct"].Text);
		Assert.Equal(Environment.OSVersion.ToString(), form.Controls["m_ctlText"].Text);
		Assert.Equal(exception.ToString(), form.Controls["m_ctlErrors"].Text);

		((Button)form.Controls["m_ctlCancelBtn"]).PerformClick();
		// Closing a form opened with Show disposes it, so this shows that Cancel closed the
		// dialog.
		Assert.True(form.IsDisposed);
	}

	[Fact]
	public void FailedSendIsReportedAndTheDialogStaysOpen()
	{
		using(ErrorReportForm form = new ErrorReportForm("Tested product", Thrown(), "custom data"))
		{
			form.Show();
			// Send waits for its worker, which tells of the failure in a message box: a timer notes and closes each box
			List<Form> boxes = new List<Form>();
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				// Each tick closes at most one unseen box; the list keeps a box still closing from
				// being counted twice.
				foreach(Form open in Application.OpenForms)
					if(open.GetType().DeclaringType == typeof(MessageBox) && !boxes.Contains(open))
					{
						boxes.Add(open);
						// BeginInvoke defers the close until after this tick handler returns.
						open.BeginInvoke(new MethodInvoker(open.Close));
						break;
					}
			};
			timer.Start();
			((Button)form.Controls["m_ctlSendBtn"]).PerformClick();
			timer.Dispose();
			// Exactly one failure box must have appeared during the send.
			Assert.Single(boxes);
			Assert.False(form.IsDisposed);
		}
	}

	[Fact]
	public void ViewerTakesHalfTheImageAndZoomsIt()
	{
		using(Bitmap image = new Bitmap(640, 480))
		using(ScreenshotViewer viewer = new ScreenshotViewer(image))
		{
			// 640 by 480 halves to 320 by 240 on each side.
			Assert.Equal(new Size(320, 240), viewer.Size);
			Assert.Equal(ImageLayout.Zoom, viewer.BackgroundImageLayout);
			// Assert.Same shows the viewer keeps the very bitmap passed in.
			Assert.Same(image, viewer.BackgroundImage);
		}
	}

	[Fact]
	public void ReportDialogPreviewsAScreenshotOfTheDisplay()
	{
		using(ErrorReportForm form = new ErrorReportForm("Tested product", Thrown(), null))
		{
			form.Show();
			Assert.True(((CheckBox)form.Controls["m_ctlIncludeScreenshot"]).Checked);
			LinkLabel preview = (LinkLabel)form.Controls["m_ctlPreview"];
			Assert.True(preview.Enabled);

			// the preview opens the viewer modally: a timer notes what it shows and closes it
			Size shown = Size.Empty;
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				foreach(Form open in Application.OpenForms)
					if(open is ScreenshotViewer)
					{
						// Stopping first keeps later ticks from firing while the viewer closes.
						timer.Stop();
						shown = open.BackgroundImage.Size;
						open.Close();
						break;
					}
			};
			timer.Start();
			// OnLinkClicked is protected, so reflection raises LinkClicked for the first link
			// without a mouse.
			typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(preview, new object[] { new LinkLabelLinkClickedEventArgs(preview.Links[0]) });
			timer.Dispose();
			Assert.Equal(Screen.PrimaryScreen.Bounds.Size, shown);
		}
	}

	[Fact]
	public void CaptureTakesTheDesktopAsItStands()
	{
		// The marker covers x 40 to 139 and y 60 to 159, so pixel (90, 110) falls at its centre.
		using(Form marker = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Location = new Point(40, 60), Size = new Size(100, 100), BackColor = Color.Red })
		{
			marker.Show();
			marker.Refresh();
			// DoEvents handles pending messages so the painted marker is on screen before the
			// capture.
			Application.DoEvents();
			ScreenCapture capture = new ScreenCapture();
			Bitmap image = capture.Capture();
			Assert.Same(image, capture.GetScreenshot());
			Assert.Equal(Screen.PrimaryScreen.Bounds.Size, image.Size);
			// ToArgb compares colour values only, as Color equality also weighs the colour's name.
			Assert.Equal(Color.Red.ToArgb(), image.GetPixel(90, 110).ToArgb());
		}
	}

	/// <summary>
	/// Throwing and catching fills the stack trace, so exception.ToString() includes it.
	/// </summary>
	static Exception Thrown()
	{
		try
		{
			throw new InvalidOperationException("tested failure");
		}
		catch(Exception e)
		{
			return e;
		}
	}
}

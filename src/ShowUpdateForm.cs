/*
 * Holds a string helper and the three windows of the error-report flow. ErrorReportForm captures
 * the screen while it is being built and shows the product, the OS version and the exception. On
 * Send it passes the user's text, plus the screenshot if chosen, to
 * ErrorReporter.ReportWithProgress, which shows ProgressForm during the upload. ScreenshotViewer
 * displays the capture when the preview link is clicked. Displayed texts come from
 * Localizator.SG.Get, called with an id and a string produced by Module.Transform.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using Localizator;

class Module {
	/// <summary>
	/// Maps each character to a new one. Its low and high bytes are each XORed with a counter that
	/// starts at a fixed base plus r and advances once per byte, and then the two bytes swap
	/// places. Only the counter's low byte affects the result.
	/// </summary>
	public static string Transform(string p, int r) {
		char[] array = p.ToCharArray();
		int num = 777880633 + r;
		for (int i = 0; i < array.Length; i++) {
			byte b = (byte)((int)array[i] & 255 ^ num++);
			byte b2 = (byte)((int)array[i] >> 8 ^ num++);
			byte b3 = b2;
			b2 = b;
			b = b3;
			array[i] = (char)((int)b2 << 8 | (int)b);
		}
		// Interning makes equal results share one string instance.
		return string.Intern(new string(array));
	}
}

internal class ProgressForm : System.Windows.Forms.Form
{
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.ProgressBar m_ctlProgress;
	private System.Windows.Forms.Label m_ctlStatus;
	private System.Windows.Forms.Button m_ctlCancel;

	public ProgressForm()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Closing this form is how the user cancels. ReportWithProgress sees the form become invisible
	/// and stops waiting, but the upload thread keeps running.
	/// </summary>
	void OnCancel(object sender, EventArgs e)
	{
		Close();
	}

	public void SetStatus(string status)
	{
		m_ctlStatus.Text = status;
	}

	protected override void Dispose(bool disposing)
	{
		if(disposing && components != null)
			components.Dispose();
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
		this.m_ctlProgress = new System.Windows.Forms.ProgressBar();
		this.m_ctlStatus = new System.Windows.Forms.Label();
		this.m_ctlCancel = new System.Windows.Forms.Button();
		this.SuspendLayout();
		// 
		// m_ctlProgress
		// 
		this.m_ctlProgress.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		this.m_ctlProgress.Location = new System.Drawing.Point(12, 28);
		this.m_ctlProgress.Name = Module.Transform("",7);
		this.m_ctlProgress.Size = new System.Drawing.Size(470, 23);
		this.m_ctlProgress.Step = 25;
		this.m_ctlProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
		this.m_ctlProgress.TabIndex = 0;
		// 
		// m_ctlStatus
		// 
		this.m_ctlStatus.AutoSize = true;
		this.m_ctlStatus.Location = new System.Drawing.Point(12, 9);
		this.m_ctlStatus.Name = Module.Transform("",7);
		this.m_ctlStatus.Size = new System.Drawing.Size(70, 13);
		this.m_ctlStatus.TabIndex = 1;
		this.m_ctlStatus.Text = Localizator.SG.Get(1015,Module.Transform("",7));
		// 
		// m_ctlCancel
		// 
		this.m_ctlCancel.Location = new System.Drawing.Point(209, 59);
		this.m_ctlCancel.Name = Module.Transform("",7);
		this.m_ctlCancel.Size = new System.Drawing.Size(75, 23);
		this.m_ctlCancel.TabIndex = 2;
		this.m_ctlCancel.Text = Localizator.SG.Get(1016,Module.Transform("",7));
		this.m_ctlCancel.UseVisualStyleBackColor = true;
		this.m_ctlCancel.Click += new System.EventHandler(this.OnCancel);
		// 
		// ProgressForm
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(494, 92);
		this.ControlBox = false;
		this.Controls.Add(this.m_ctlCancel);
		this.Controls.Add(this.m_ctlStatus);
		this.Controls.Add(this.m_ctlProgress);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
		this.Icon = ((System.Drawing.Icon)(resources.GetObject(Module.Transform("",7))));
		this.Name = Module.Transform("",7);
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = Localizator.SG.Get(1017,Module.Transform("",7));
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}

public class ErrorReportForm : System.Windows.Forms.Form
{
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.TextBox m_ctlUserMail;
	private System.Windows.Forms.Label m_ctlLabel2;
	private System.Windows.Forms.Label m_ctlLabel1;
	private System.Windows.Forms.TextBox m_ctlSummary;
	private System.Windows.Forms.TextBox m_ctlProduct;
	private System.Windows.Forms.Label m_ctlLabel3;
	private System.Windows.Forms.TextBox m_ctlDescription;
	private System.Windows.Forms.Label m_ctlLabel4;
	private System.Windows.Forms.TextBox m_ctlText;
	private System.Windows.Forms.Label m_ctlLabel6;
	private System.Windows.Forms.TextBox m_ctlErrors;
	private System.Windows.Forms.Label m_ctlLabel7;
	private System.Windows.Forms.Button m_ctlSendBtn;
	private System.Windows.Forms.Button m_ctlCancelBtn;
	private System.Windows.Forms.CheckBox m_ctlIncludeScreenshot;
	private System.Windows.Forms.LinkLabel m_ctlPreview;
	private readonly string m_sProduct;
	private readonly Exception m_eException;
	private readonly string m_sCustomData;
	private ScreenCapture m_screenshot;
	protected override void Dispose(bool disposing)
	{
		if(disposing && components != null)
			components.Dispose();
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorReportForm));
		this.m_ctlUserMail = new System.Windows.Forms.TextBox();
		this.m_ctlLabel2 = new System.Windows.Forms.Label();
		this.m_ctlLabel1 = new System.Windows.Forms.Label();
		this.m_ctlSummary = new System.Windows.Forms.TextBox();
		this.m_ctlProduct = new System.Windows.Forms.TextBox();
		this.m_ctlLabel3 = new System.Windows.Forms.Label();
		this.m_ctlDescription = new System.Windows.Forms.TextBox();
		this.m_ctlLabel4 = new System.Windows.Forms.Label();
		this.m_ctlText = new System.Windows.Forms.TextBox();
		this.m_ctlLabel6 = new System.Windows.Forms.Label();
		this.m_ctlErrors = new System.Windows.Forms.TextBox();
		this.m_ctlLabel7 = new System.Windows.Forms.Label();
		this.m_ctlSendBtn = new System.Windows.Forms.Button();
		this.m_ctlCancelBtn = new System.Windows.Forms.Button();
		this.m_ctlIncludeScreenshot = new System.Windows.Forms.CheckBox();
		this.m_ctlPreview = new System.Windows.Forms.LinkLabel();
		this.SuspendLayout();
		// 
		// m_ctlUserMail
		// 
		this.m_ctlUserMail.Location = new System.Drawing.Point(157, 12);
		this.m_ctlUserMail.Name = "m_ctlUserMail";
		this.m_ctlUserMail.Size = new System.Drawing.Size(419, 20);
		this.m_ctlUserMail.TabIndex = 0;
		// 
		// m_ctlLabel2
		// 
		this.m_ctlLabel2.AutoSize = true;
		this.m_ctlLabel2.Location = new System.Drawing.Point(12, 19);
		this.m_ctlLabel2.Name = "m_ctlLabel2";
		this.m_ctlLabel2.Size = new System.Drawing.Size(104, 13);
		this.m_ctlLabel2.TabIndex = 1;
		this.m_ctlLabel2.Text = Localizator.SG.Get(1005,Module.Transform("",14));
		// 
		// m_ctlLabel1
		// 
		this.m_ctlLabel1.AutoSize = true;
		this.m_ctlLabel1.Location = new System.Drawing.Point(12, 47);
		this.m_ctlLabel1.Name = "m_ctlLabel1";
		this.m_ctlLabel1.Size = new System.Drawing.Size(102, 13);
		this.m_ctlLabel1.TabIndex = 2;
		this.m_ctlLabel1.Text = Localizator.SG.Get(1006,Module.Transform("",14));
		// 
		// m_ctlSummary
		// 
		this.m_ctlSummary.Location = new System.Drawing.Point(157, 40);
		this.m_ctlSummary.Name = "m_ctlSummary";
		this.m_ctlSummary.Size = new System.Drawing.Size(419, 20);
		this.m_ctlSummary.TabIndex = 3;
		// 
		// m_ctlProduct
		// 
		this.m_ctlProduct.Location = new System.Drawing.Point(157, 92);
		this.m_ctlProduct.Name = "m_ctlProduct";
		this.m_ctlProduct.ReadOnly = true;
		this.m_ctlProduct.Size = new System.Drawing.Size(419, 20);
		this.m_ctlProduct.TabIndex = 7;
		// 
		// m_ctlLabel3
		// 
		this.m_ctlLabel3.AutoSize = true;
		this.m_ctlLabel3.Location = new System.Drawing.Point(12, 99);
		this.m_ctlLabel3.Name = "m_ctlLabel3";
		this.m_ctlLabel3.Size = new System.Drawing.Size(46, 13);
		this.m_ctlLabel3.TabIndex = 5;
		this.m_ctlLabel3.Text = Localizator.SG.Get(1007,Module.Transform("",14));
		// 
		// m_ctlDescription
		// 
		this.m_ctlDescription.Location = new System.Drawing.Point(157, 66);
		this.m_ctlDescription.Name = "m_ctlDescription";
		this.m_ctlDescription.Size = new System.Drawing.Size(419, 20);
		this.m_ctlDescription.TabIndex = 4;
		// 
		// m_ctlLabel4
		// 
		this.m_ctlLabel4.AutoSize = true;
		this.m_ctlLabel4.Location = new System.Drawing.Point(12, 73);
		this.m_ctlLabel4.Name = "m_ctlLabel4";
		this.m_ctlLabel4.Size = new System.Drawing.Size(126, 13);
		this.m_ctlLabel4.TabIndex = 6;
		this.m_ctlLabel4.Text = Localizator.SG.Get(1008,Module.Transform("",14));
		// 
		// m_ctlText
		// 
		this.m_ctlText.Location = new System.Drawing.Point(157, 118);
		this.m_ctlText.Name = "m_ctlText";
		this.m_ctlText.ReadOnly = true;
		this.m_ctlText.Size = new System.Drawing.Size(419, 20);
		this.m_ctlText.TabIndex = 9;
		// 
		// m_ctlLabel6
		// 
		this.m_ctlLabel6.AutoSize = true;
		this.m_ctlLabel6.Location = new System.Drawing.Point(12, 125);
		this.m_ctlLabel6.Name = "m_ctlLabel6";
		this.m_ctlLabel6.Size = new System.Drawing.Size(88, 13);
		this.m_ctlLabel6.TabIndex = 8;
		this.m_ctlLabel6.Text = Localizator.SG.Get(1009,Module.Transform("",14));
		// 
		// m_ctlErrors
		// 
		this.m_ctlErrors.Location = new System.Drawing.Point(157, 144);
		this.m_ctlErrors.Multiline = true;
		this.m_ctlErrors.Name = "m_ctlErrors";
		this.m_ctlErrors.ReadOnly = true;
		this.m_ctlErrors.Size = new System.Drawing.Size(419, 85);
		this.m_ctlErrors.TabIndex = 11;
		// 
		// m_ctlLabel7
		// 
		this.m_ctlLabel7.AutoSize = true;
		this.m_ctlLabel7.Location = new System.Drawing.Point(12, 151);
		this.m_ctlLabel7.Name = "m_ctlLabel7";
		this.m_ctlLabel7.Size = new System.Drawing.Size(29, 13);
		this.m_ctlLabel7.TabIndex = 10;
		this.m_ctlLabel7.Text = Localizator.SG.Get(1002,Module.Transform("",14));
		// 
		// m_ctlSendBtn
		// 
		this.m_ctlSendBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.m_ctlSendBtn.Location = new System.Drawing.Point(420, 239);
		this.m_ctlSendBtn.Name = "m_ctlSendBtn";
		this.m_ctlSendBtn.Size = new System.Drawing.Size(75, 23);
		this.m_ctlSendBtn.TabIndex = 12;
		this.m_ctlSendBtn.Text = Localizator.SG.Get(1010,Module.Transform("",14));
		this.m_ctlSendBtn.UseVisualStyleBackColor = true;
		this.m_ctlSendBtn.Click += new System.EventHandler(this.OnSend);
		// 
		// m_ctlCancelBtn
		// 
		this.m_ctlCancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.m_ctlCancelBtn.Location = new System.Drawing.Point(501, 239);
		this.m_ctlCancelBtn.Name = "m_ctlCancelBtn";
		this.m_ctlCancelBtn.Size = new System.Drawing.Size(75, 23);
		this.m_ctlCancelBtn.TabIndex = 13;
		this.m_ctlCancelBtn.Text = Localizator.SG.Get(1011,Module.Transform("",14));
		this.m_ctlCancelBtn.UseVisualStyleBackColor = true;
		this.m_ctlCancelBtn.Click += new System.EventHandler(this.OnCancel);
		// 
		// m_ctlIncludeScreenshot
		// 
		this.m_ctlIncludeScreenshot.AutoSize = true;
		this.m_ctlIncludeScreenshot.Checked = true;
		this.m_ctlIncludeScreenshot.CheckState = System.Windows.Forms.CheckState.Checked;
		this.m_ctlIncludeScreenshot.Location = new System.Drawing.Point(12, 241);
		this.m_ctlIncludeScreenshot.Name = "m_ctlIncludeScreenshot";
		this.m_ctlIncludeScreenshot.Size = new System.Drawing.Size(116, 17);
		this.m_ctlIncludeScreenshot.TabIndex = 14;
		this.m_ctlIncludeScreenshot.Text = Localizator.SG.Get(1012,Module.Transform("",14));
		this.m_ctlIncludeScreenshot.UseVisualStyleBackColor = true;
		// 
		// m_ctlPreview
		// 
		this.m_ctlPreview.AutoSize = true;
		this.m_ctlPreview.Location = new System.Drawing.Point(154, 240);
		this.m_ctlPreview.Name = "m_ctlPreview";
		this.m_ctlPreview.Size = new System.Drawing.Size(85, 13);
		this.m_ctlPreview.TabIndex = 15;
		this.m_ctlPreview.TabStop = true;
		this.m_ctlPreview.Text = Localizator.SG.Get(1013,Module.Transform("",14));
		this.m_ctlPreview.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnPreview);
		// 
		// ErrorReportForm
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(588, 274);
		this.Controls.Add(this.m_ctlPreview);
		this.Controls.Add(this.m_ctlIncludeScreenshot);
		this.Controls.Add(this.m_ctlCancelBtn);
		this.Controls.Add(this.m_ctlSendBtn);
		this.Controls.Add(this.m_ctlErrors);
		this.Controls.Add(this.m_ctlLabel7);
		this.Controls.Add(this.m_ctlText);
		this.Controls.Add(this.m_ctlLabel6);
		this.Controls.Add(this.m_ctlProduct);
		this.Controls.Add(this.m_ctlLabel4);
		this.Controls.Add(this.m_ctlLabel3);
		this.Controls.Add(this.m_ctlDescription);
		this.Controls.Add(this.m_ctlSummary);
		this.Controls.Add(this.m_ctlLabel1);
		this.Controls.Add(this.m_ctlLabel2);
		this.Controls.Add(this.m_ctlUserMail);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
		this.Icon = ((System.Drawing.Icon)(resources.GetObject(Module.Transform("",14))));
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "m_ctlForm";
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = Localizator.SG.Get(1014,Module.Transform("",14));
		this.ResumeLayout(false);
		this.PerformLayout();

	}

	/// <summary>
	/// Capture runs before the form is shown, so the screenshot is of the screen behind it. If
	/// capture fails, the checkbox is unticked and disabled along with the preview link, so neither
	/// can ask for a missing image.
	/// </summary>
	public ErrorReportForm(string sProduct, Exception eException, string sCustomData)
	{
		InitializeComponent();

		m_sProduct = sProduct;
		m_eException = eException;
		m_sCustomData = sCustomData;

		m_ctlProduct.Text = sProduct;
		m_ctlText.Text = Environment.OSVersion.ToString();
		m_ctlErrors.Text = eException.ToString();
		m_screenshot = new ScreenCapture();
		if (m_screenshot.Capture() == null)
		{
			m_ctlIncludeScreenshot.Checked = false;
			m_ctlIncludeScreenshot.Enabled = false;
			m_ctlPreview.Enabled = false;
		}
	}
	void OnCancel(object sender, EventArgs e)
	{
		Close();
	}

	void OnSend(object sender, EventArgs e)
	{
		Image screenshot = null;
		if(m_ctlIncludeScreenshot.Checked)
			screenshot = m_screenshot.GetScreenshot();
		// On false (failed or cancelled), the form stays open for another try, and any failure has
		// already been shown by ErrorReporter. On success the form confirms and closes.
		if(!ErrorReporter.ReportWithProgress(m_eException, m_sCustomData, m_sProduct, m_ctlUserMail.Text, m_ctlSummary.Text, m_ctlDescription.Text, screenshot)) return;
		MessageBox.Show(Localizator.SG.Get(1003,Module.Transform("",18)), Localizator.SG.Get(1004,Module.Transform("",18)), MessageBoxButtons.OK, MessageBoxIcon.Information);
		Close();
	}

	/// <summary>
	/// Shows the image captured at construction. The link is disabled when no image was captured.
	/// </summary>
	void OnPreview(object sender, LinkLabelLinkClickedEventArgs e)
	{
		using(ScreenshotViewer preview = new ScreenshotViewer(m_screenshot.GetScreenshot()))
			preview.ShowDialog();
	}
}

public sealed class ScreenshotViewer : System.Windows.Forms.Form
{
	private System.ComponentModel.IContainer components;
	public ScreenshotViewer(System.Drawing.Image image)
	{
		InitializeComponent();
		// The window is half the image size in each dimension, overriding the designer size. For
		// example, a 1920x1080 capture opens at 960x540, and Zoom scales the image to fit while
		// keeping its aspect ratio.
		this.Size = new System.Drawing.Size(image.Size.Width / 2, image.Size.Height / 2);
		this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
		this.BackgroundImage = image;
	}

	protected override void Dispose(bool disposing)
	{
		if(disposing && components != null)
			components.Dispose();
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScreenshotViewer));
		this.SuspendLayout();
		// 
		// m_ctlForm
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(693, 513);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
		this.Icon = ((System.Drawing.Icon)(resources.GetObject(Module.Transform("",6))));
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "m_ctlForm";
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = Localizator.SG.Get(1013,Module.Transform("",6));
		this.ResumeLayout(false);
	}
}

/*
 * Sends an error report to a web endpoint while keeping the UI responsive. ReportWithProgress
 * shows a progress window, copies its arguments into a ReportWorker and runs Send on a background
 * thread, and the UI thread pumps messages until that thread ends or the window is closed. Send
 * builds an XML document from the exception, the user's text, the process bitness, the OS version
 * and an optional JPEG screenshot, then posts it. A failure is shown in a message box and becomes
 * a false result.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;

using Localizator;

static class ErrorReporter
{
	public static bool ReportWithProgress(Exception exception, string custom, string sProduct, string sUserName, string sSummary, string sDescription, Image screenshot)
	{
		ProgressForm loading = new ProgressForm(); loading.Show(); loading.SetStatus(Localizator.SG.Get(1000,Module.Transform("",19)));

		ReportWorker worker = new ReportWorker();
		worker.exception = exception;
		worker.custom = custom;
		worker.product = sProduct;
		worker.userName = sUserName;
		worker.summary = sSummary;
		worker.description = sDescription;
		worker.screenshot = screenshot;

		worker.succeeded = false;
		// The thread is a background thread, so an upload left running after the user cancels does
		// not keep the process alive.
		Thread thread = new Thread(worker.Run); thread.IsBackground = true; thread.Start();
		// Polling with DoEvents keeps the progress form painting and its Cancel button working.
		// Closing the form breaks the loop, so a cancel returns false unless the worker has
		// already stored its result.
		while(thread.IsAlive)
		{
			if(!loading.Visible)
				break;
			Application.DoEvents();
			Thread.Sleep(20);
		}
		if(loading.Visible)
			loading.Close();
		return worker.succeeded;
	}

	/// <summary>
	/// Carries the report fields to the worker thread and stores Send's outcome in succeeded for
	/// the waiting UI thread to read.
	/// </summary>
	private sealed class ReportWorker
	{
		public bool succeeded;
		public Exception exception;
		public string custom;
		public string product;
		public string userName;
		public string summary;
		public string description;
		public Image screenshot;
		public void Run()
		{
			succeeded = Send(exception, custom, product, userName, summary, description, screenshot);
		}
	}

	static bool Send(Exception exception, string custom, string sProduct, string sUserName, string sSummary, string sDescription, Image screenshot)
	{

		try
		{
			StringBuilder xml = new StringBuilder();
			using(XmlWriter w = XmlWriter.Create(xml))
			{
				if(w == null) throw new ApplicationException(Module.Transform("",17));
				w.WriteStartDocument(true);
				w.WriteStartElement(Module.Transform("",17), Module.Transform("",17));
				w.WriteElementString(Module.Transform("",17), exception.ToString());
				w.WriteElementString(Module.Transform("",17), custom);
				w.WriteElementString(Module.Transform("",17), sProduct);
				w.WriteElementString(Module.Transform("",17), sUserName);
				w.WriteElementString(Module.Transform("",17), sSummary);
				w.WriteElementString(Module.Transform("",17), sDescription);
				// Pointer size times eight gives the process bitness. For example, an 8-byte
				// IntPtr yields 64.
				w.WriteElementString(Module.Transform("",17), string.Format(Module.Transform("",17), IntPtr.Size*8, Environment.OSVersion));

				// The screenshot is optional. When one is given, it is JPEG-encoded and embedded
				// as Base64 text.
				if(screenshot != null)
				{
					MemoryStream ms = new MemoryStream();
					screenshot.Save(ms, ImageFormat.Jpeg);
					w.WriteElementString(Module.Transform("",17), Convert.ToBase64String(ms.ToArray()));
				}

				w.WriteEndElement();
				w.WriteEndDocument();
			}

			// The document is complete only once the writer is disposed, so posting happens after
			// the using block.
			Send(xml.ToString());
			return true;
		}
		catch(Exception e)
		{
			MessageBox.Show(Localizator.SG.Get(1001,Module.Transform("",17)) + e.Message, Localizator.SG.Get(1002,Module.Transform("",17)), MessageBoxButtons.OK, MessageBoxIcon.Error);
			return false;
		}
	}

	static void Send(string data)
	{
		WebRequest request = null;
		WebResponse response = null;
		try
		{
			request = WebRequest.Create(Module.Transform("",2));
			request.Method = Module.Transform("",2);
			request.ContentType = Module.Transform("",2);
			StreamWriter writer = new StreamWriter(request.GetRequestStream());
			writer.WriteLine(data);
			writer.Close();    
			response = request.GetResponse();

		} finally
		{
			// Only the response stream is closed. If the request threw, response is still null and
			// the exception propagates to the caller's catch.
			if (response != null)
				response.GetResponseStream().Close();
		}
	}
};

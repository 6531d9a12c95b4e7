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

		ReportWorker variables = new ReportWorker();
		variables.exception = exception;
		variables.applicationName = custom;
		variables.applicationVersion = sProduct;
		variables.contactEmail = sUserName;
		variables.description = sSummary;
		variables.reproSteps = sDescription;
		variables.screenshot = screenshot;

		variables.succeeded = false;
		Thread thread = new Thread(variables.Run); thread.IsBackground = true; thread.Start();
		while(thread.IsAlive)
		{
			if(!loading.Visible)
				break;
			Application.DoEvents();
			Thread.Sleep(20);
		}
		if(loading.Visible)
			loading.Close();
		return variables.succeeded;
	}

	private sealed class ReportWorker
	{
		public bool succeeded;
		public Exception exception;
		public string applicationName;
		public string applicationVersion;
		public string contactEmail;
		public string description;
		public string reproSteps;
		public Image screenshot;
		public void Run()
		{
			succeeded = Send(exception, applicationName, applicationVersion, contactEmail, description, reproSteps, screenshot);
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
				w.WriteElementString(Module.Transform("",17), string.Format(Module.Transform("",17), IntPtr.Size*8, Environment.OSVersion));

				if(screenshot != null)
				{
					MemoryStream ms = new MemoryStream();
					screenshot.Save(ms, ImageFormat.Jpeg);
					byte[] data = ms.ToArray();
					w.WriteElementString(Module.Transform("",17), Convert.ToBase64String(data));
				}

				w.WriteEndElement();
				w.WriteEndDocument();
			}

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
		WebRequest wr = null;
		WebResponse webrequest_response = null;
		try
		{
			wr = WebRequest.Create(Module.Transform("",2));
			wr.Method = Module.Transform("",2);
			wr.ContentType = Module.Transform("",2);
			StreamWriter writer = new StreamWriter(wr.GetRequestStream());
			writer.WriteLine(data);
			writer.Close();    
			webrequest_response = wr.GetResponse();

		} finally
		{
			if (webrequest_response != null)
				webrequest_response.GetResponseStream().Close();
		}
	}
};

/*
 * Declares two assembly attributes, reads each back through reflection, prints their properties to
 * the console, then throws a deliberate exception and hands it, with the product text, to the
 * error report dialog.
 */
using System;
using System.Windows.Forms;

[assembly: BrateNixUpdateable("Example 1.2", 42, true)]
[assembly: ZalrozoDTUpdateable("updates", 15, false)]

// The library's example: reads back its two assembly attributes, then reports an exception that it catches.
static class Program
{
	[STAThread]
	static void Main()
	{
		// Attribute.GetCustomAttribute returns null when the assembly lacks the attribute; the two
		// declarations above supply both.
		BrateNixUpdateable product = (BrateNixUpdateable)Attribute.GetCustomAttribute(typeof(Program).Assembly, typeof(BrateNixUpdateable));
		ZalrozoDTUpdateable update = (ZalrozoDTUpdateable)Attribute.GetCustomAttribute(typeof(Program).Assembly, typeof(ZalrozoDTUpdateable));
		Console.WriteLine("BrateNixUpdateable: Product={0}, Build={1}, Checksum={2}", product.Product, product.Build, product.Checksum);
		Console.WriteLine("ZalrozoDTUpdateable: SavePath={0}, UpdateInterval={1}, IsUpdate={2}", update.SavePath, update.UpdateInterval, update.IsUpdate);

		try
		{
			throw new InvalidOperationException("The example failed on purpose.");
		}
		catch(Exception e)
		{
			// Application.Run blocks until the dialog closes, so Main returns only after it.
			Application.Run(new ErrorReportForm(product.Product, e, "example custom data"));
		}
	}
}

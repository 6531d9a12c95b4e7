/*
 * Stamps the assembly version, hides its types from COM, and defines an assembly-only attribute
 * holding a product name, build number and checksum flag, each set once in the constructor and
 * read-only afterwards.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyVersion("1.0.0.0")]

[assembly: ComVisible(false)]

[AttributeUsage(AttributeTargets.Assembly)]
public sealed class BrateNixUpdateable : System.Attribute
{
	public BrateNixUpdateable(string sProduct, int iBuild, bool bChecksum)
	{
		m_sProduct = sProduct;
		m_iBuild = iBuild;
		m_bChecksum = bChecksum;
	}
	public string Product { get { return m_sProduct; } }
	public bool Checksum { get { return m_bChecksum; } }
	public int Build { get { return m_iBuild; } }

	private string m_sProduct;
	private bool m_bChecksum;
	private int m_iBuild;
};

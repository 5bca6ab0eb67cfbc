/*
 * Attribute holding alternate names; the constructor's first name is stored last.
 */
using System;
using System.Linq;

public class AlternateNamesAttribute : Attribute
{
	public string[] names;
	public AlternateNamesAttribute(string name, params string[] names)
	{
		this.names = names.Concat(new[] { name }).ToArray();
	}
}

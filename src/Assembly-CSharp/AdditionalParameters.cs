/*
 * Name/value string pairs kept in a list under an AddParams XML root; each public parameterless
 * constructor lets XmlSerializer build the objects.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class AddParam
{
	public string name;
	public string value;
	
	public AddParam ()
	{
	}

	public AddParam (string newname, string newvalue)
	{
		name = newname;
		value = newvalue;
	}
}

[XmlRootAttribute("AddParams")]
public class AdditionalParameters
{
	public List<AddParam> paramlist = new List<AddParam>();
	
	public AdditionalParameters ()
	{
	}

}

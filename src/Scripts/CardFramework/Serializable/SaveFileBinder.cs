using System;
using System.Runtime.Serialization;

// Lets a save, settings or level file make only the types that the game writes into it.
public class SaveFileBinder : SerializationBinder
{
	private Type[] allowed;

	public SaveFileBinder(params Type[] allowed)
	{
		this.allowed = allowed;
	}

	public override Type BindToType(string assemblyName, string typeName)
	{
		foreach (Type t in allowed)
		{
			// Besides an exact match, any name starting with FullName's text before its first
			// comma, plus a comma, is accepted.
			if (typeName == t.FullName || typeName.StartsWith(t.FullName.Split(',')[0] + ","))
				return t;
		}
		throw new SerializationException("unexpected type in file: " + typeName);
	}
}

 
 /*
  * Returns an independent copy of an object graph by writing it with BinaryFormatter to an
  * in-memory stream and reading it back.
  */
 using System.IO;
 
 using System.Runtime.Serialization.Formatters.Binary;
 
 public static class DeepCopyHelper
 {
 	public static T DeepCopy<T>(T target)
 	{
		T result = default(T);
		BinaryFormatter mF =new BinaryFormatter();
		using(MemoryStream memoryStream = new MemoryStream())
		{
		    mF.Serialize(memoryStream, target);
		    // Rewind so Deserialize reads from the start.
		    memoryStream.Position = 0;
		    result = (T)mF.Deserialize(memoryStream);
		}
		return result;
 	}
 
 }

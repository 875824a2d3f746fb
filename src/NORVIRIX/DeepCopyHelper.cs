/*
 * Deep-copies an object by binary-serializing it to memory, rewinding and deserializing; the
 * stream is closed even if a step throws.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace NORVIRIX{
	public static class DeepCopyHelper
	{

		public static T DeepCopy<T>(T target)
		{
			T result;
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			MemoryStream memoryStream = new MemoryStream();

			try
			{
				binaryFormatter.Serialize(memoryStream, target);
				memoryStream.Position = 0;

				result = (T)binaryFormatter.Deserialize(memoryStream);
			}
			finally
			{
				memoryStream.Close();
			}

			return result;
		}
	}
}

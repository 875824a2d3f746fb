 
 /*
  * Extension method on any object that clones it by binary serialization to memory and back; the
  * caller must cast the untyped result.
  */
 using System.IO;
 
 using System.Runtime.Serialization.Formatters.Binary;
 
 internal static class DeepCopyUtils
 
 {
 
  public static object DeepCopy(this object target)
 
  {
 
   object result = null;
 
 
  BinaryFormatter mF =new BinaryFormatter();
  using(MemoryStream memoryStream = new MemoryStream())
 
   {
 
    // BinaryFormatter throws here if any object in the graph is not marked serializable.
    mF.Serialize(memoryStream, target);
 
    memoryStream.Position = 0;
 
    result = mF.Deserialize(memoryStream);
 
   }
 
   return result;
 
  }
 
 }

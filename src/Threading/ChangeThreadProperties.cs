using System.Threading;


namespace SEESRServerCommon.Threading
{ 
    // USED TO CHANGE PROPERTIES OF THE GIVEN THREAD
    // PROPERTIES INCLUDED :
    // NAME 
    public class ChangeThreadProperties
    {
      private Thread m_T = null;
      public ChangeThreadProperties(Thread t)
      {
        m_T = t;
      }
      // CHANGE THE NAME OF THE THREAD
      // RETURN OLD NAME
      public string changeName(string newName)
      {
        string retName = m_T.Name;
        m_T.Name = newName;
        return retName;
      }
    }
}

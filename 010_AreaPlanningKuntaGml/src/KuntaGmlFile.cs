/*
 * Loads and saves the inherited Doc from and to a named file, returning false on any exception
 * after sending the file name and exception message to Drawing.WriteLine.
 */
using System;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;


namespace AreaPlanningKuntaGml
{
  internal class KuntaGmlFile : KuntaGmlDocument
  {
    public KuntaGmlFile()
    {
    }

    public bool Read(string fileName)
    {
      try
      {
        Doc.Load(fileName);
      }
      catch (System.Exception e)
      {
        Drawing.WriteLine("Tiedoston " + fileName + " luku ei onnistunut : " + e.Message);
        return false;
      }

      return true;
    }

    public bool Write(string fileName)
    {

      try
      {
        Doc.Save(fileName);
        // This runs only after Save returns, so a failed save logs only its error.
        Drawing.WriteLine("Kirjoitettiin tiedosto " + fileName);

      }
      catch (System.Exception e)
      {
        Drawing.WriteLine("Tiedoston " + fileName + " kirjoitus ei onnistunut : " + e.Message);
        return false;
      }
      return true;
    }
  }


}

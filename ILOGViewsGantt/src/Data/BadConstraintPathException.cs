/*
 * Exception for a bad constraint path, carrying a message and optionally an inner exception.
 */
using System;
namespace ILOG.Views.Gantt.Data
{
  public class BadConstraintPathException : Exception
  {
    public BadConstraintPathException (string str)
      : base (str)
    {
    }


    public BadConstraintPathException (string str, Exception innerException)
      : base (str, innerException)
    {
    }
  }
}

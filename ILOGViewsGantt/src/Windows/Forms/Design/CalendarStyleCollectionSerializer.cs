using System;
using System.CodeDom;
using System.Collections;
using System.ComponentModel.Design.Serialization;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
  /// <summary>
  /// Code serializer for the <c>CalendarViewBarStyleCollection</c> objects: like the activity bar
  /// styles, a "Clear" call then an "AddRange" call with the styles, so the styles written replace
  /// the default styles of the calendar.
  /// </summary>
  internal class CalendarStyleCollectionSerializer : CodeDomSerializer
  {
    public CalendarStyleCollectionSerializer() : base()
    {
    }

    /// <summary>
    /// The Clear and AddRange statements are read back by the serializer of the base type of the
    /// collection.
    /// </summary>
    public override object Deserialize(IDesignerSerializationManager manager, object codeDomObject)
    {
      CodeDomSerializer ser = (CodeDomSerializer)manager.GetSerializer(typeof(CalendarViewBarStyleCollection).BaseType, typeof(CodeDomSerializer));
      return ser.Deserialize(manager, codeDomObject);
    }

    public override object Serialize(IDesignerSerializationManager manager, object value)
    {
      CodeStatementCollection stmts = new CodeStatementCollection();
      CalendarViewBarStyleCollection collection = (CalendarViewBarStyleCollection)value;
      ArrayList list = new ArrayList(collection.Count);
      foreach (CalendarViewBarStyle style in collection)
      {
        CodeExpression codeExpr = SerializeToExpression(manager, style);
        if (codeExpr != null)
          list.Add(codeExpr);
      }
      CodeExpression colExpr = SerializeToReferenceExpression(manager, value);
      if (colExpr != null)
      {
        stmts.Add(new CodeExpressionStatement(new CodeMethodInvokeExpression(colExpr, "Clear")));
        if (list.Count > 0)
        {
          CodeArrayCreateExpression arrayExpr = new CodeArrayCreateExpression();
          arrayExpr.CreateType = new CodeTypeReference(typeof(CalendarViewBarStyle));
          foreach (CodeExpression expr in list)
            arrayExpr.Initializers.Add(expr);
          stmts.Add(new CodeExpressionStatement(
            new CodeMethodInvokeExpression(colExpr, "AddRange", arrayExpr)));
        }
      }
      return stmts;
    }
  }
}

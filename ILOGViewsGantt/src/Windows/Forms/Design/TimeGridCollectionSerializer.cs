/*
 * Writes a TimeGridCollection to designer code by handing the work to the serializer registered
 * for the collection's base type. When that serializer produces statements, a Clear call on the
 * collection is inserted at the front, so the collection is emptied before those statements run.
 * Reading the code back is plain delegation to the same base serializer.
 */
using System.ComponentModel.Design.Serialization;
using CodeCompileUnit=System.CodeDom.CodeCompileUnit;
using System.CodeDom.Compiler;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
  class TimeGridCollectionSerializer :
    System.ComponentModel.Design.Serialization.CodeDomSerializer
  {
    public TimeGridCollectionSerializer()
    {
    }

    public override object Deserialize(
      IDesignerSerializationManager manager,
      object codeDomObject)
    {
      var baseSerializer = (CodeDomSerializer)
        manager.GetSerializer(
        typeof(TimeGridCollection).BaseType, typeof(CodeDomSerializer));
      var result = baseSerializer.Deserialize(manager, codeDomObject);
      return result;
    }

    public override object Serialize(
      IDesignerSerializationManager manager, object value)
    {
      var baseSerializer = (CodeDomSerializer)
        manager.GetSerializer(
        typeof(TimeGridCollection).BaseType, typeof(CodeDomSerializer));
      object result = baseSerializer.Serialize(manager, value);

      // The Clear call is added only when the base result is a statement list and the collection
      // has an expression to call it on; otherwise the base result is returned as it is.
      if (result is System.CodeDom.CodeStatementCollection)
      {
        var statements = (System.CodeDom.CodeStatementCollection)result;
        var ex = GetExpression(manager, value);
        if (ex != null)
        {
          var expr = new System.CodeDom.CodeMethodInvokeExpression(
            ex, "Clear");
          var statement = new System.CodeDom.CodeExpressionStatement(expr);
          // Index 0 makes Clear run before every generated statement.
          statements.Insert(0, statement);
        }
      }

      return result;
    }
  }
}

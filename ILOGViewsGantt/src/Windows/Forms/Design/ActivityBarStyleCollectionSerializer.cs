using System;
using System.CodeDom;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.ComponentModel.Design;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
    /// <summary>
    /// Code serializer for the <c>ActivityBarStyleCollection</c> objects.
    /// </summary>
    /// <remarks>
    /// <p>The serializer writes a "Clear" method invoke before "AddRange" statements.</p>
    /// </remarks>
    /// <nodoc/>
    internal class ActivityBarStyleCollectionSerializer : CodeDomSerializer
    {
        /// <summary>
        /// Creates a new activity bar serializer.
        /// </summary>
        public ActivityBarStyleCollectionSerializer() : base()
        {
        }

        /// <summary>
        /// De-serializes a collection from code.
        /// </summary>
        /// <param name="manager">IDesignerSerializationManager</param>
        /// <param name="codeDomObject">Code DOM instance.</param>
        /// <returns>An object de-serialized from code dom.</returns>
        public override object Deserialize(IDesignerSerializationManager manager, object codeDomObject)
        {
            // Deserialization is handed to the serializer registered for the collection's base
            // type, so the Clear and AddRange statements written by Serialize are read back as
            // ordinary collection code.
            CodeDomSerializer ser = (CodeDomSerializer)manager.GetSerializer(typeof(ActivityBarStyleCollection).BaseType, typeof(CodeDomSerializer));
            return ser.Deserialize(manager, codeDomObject);
        }

        /// <summary>
        /// Serializes object graph into code dom.
        /// </summary>
        /// <remarks>
        /// <p>During the process, the method serializes all bar styles and passes them
        /// to an "AddRange" call on the collection, preceded by a "Clear" call.</p>
        /// </remarks>
        /// <param name="manager">IDesignerSerializationManager</param>
        /// <param name="value">Instance to serialize.</param>
        /// <returns>Serialized object.</returns>
        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            CodeStatementCollection stmts = new CodeStatementCollection();
            ActivityBarStyleCollection collection = (ActivityBarStyleCollection)value;
            ArrayList list = new ArrayList(collection.Count);
            int pos = 0;
            try
            {
                foreach(ActivityBarStyle bar in collection)
                {
                    CodeExpression codeExpr = SerializeToExpression(manager, bar);
                    if (codeExpr != null)
                    {
                        // The percent cursor cannot be written as a plain value, so an assignment
                        // to the GanttSheet.PercentCursor field is emitted for each such bar; pos
                        // counts these statements so that Clear can be placed after them.
                        if (bar.ToPropertyCursor == GanttSheet.PercentCursor)
                        {
                            CodeFieldReferenceExpression field = new CodeFieldReferenceExpression(
                                new CodeTypeReferenceExpression(typeof(GanttSheet)), "PercentCursor");
                            CodePropertyReferenceExpression prop = new CodePropertyReferenceExpression(
                                codeExpr, "ToPropertyCursor");
                            CodeAssignStatement stmt = new CodeAssignStatement(prop, field);
                            ++pos;
                            stmts.Add(stmt);
                        }
                        // A bar whose expression is null is left out of the AddRange array as well
                        // as the cursor assignment.
                        list.Add(codeExpr);
                    }
                }
                CodeExpression colExpr = SerializeToReferenceExpression(manager, value);
                // With no serializable bars no AddRange is written, but Clear is still emitted
                // below, so an empty collection empties the control at load time.
                if (list.Count > 0)
                {
                    CodeArrayCreateExpression arrayExpr = new CodeArrayCreateExpression();
                    arrayExpr.CreateType = new CodeTypeReference(typeof(ActivityBarStyle));
                    foreach(CodeExpression expr in list)
                    {
                        arrayExpr.Initializers.Add(expr);
                    }
                    CodeMethodInvokeExpression colAddMeth = new CodeMethodInvokeExpression();
                    colAddMeth.Method = new CodeMethodReferenceExpression(colExpr, "AddRange");
                    colAddMeth.Parameters.Add(arrayExpr);
                    // add the statement
                    stmts.Add(new CodeExpressionStatement(colAddMeth));
                }
                // Add a call to clear
                if (colExpr != null)
                {
                    CodeMethodInvokeExpression clearMethod = new CodeMethodInvokeExpression(colExpr, "Clear");
                    CodeExpressionStatement clearStmt =  new CodeExpressionStatement(clearMethod);
                    // Clear goes in at index pos, after the cursor assignments and before
                    // AddRange. For example, two percent-cursor bars give two assignments, then
                    // Clear, then AddRange.
                    stmts.Insert(pos, clearStmt);
                }
                return stmts;
            }
            finally
            {
            }
        }
    }
}

using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace ILOG.Views.Gantt.Data.Design {
  /// <summary>
  /// A custom serializer for custom descriptor.
  /// </summary>
  internal class CustomPropertyDescriptorCollectionSerializer : CodeDomSerializer {
    /// <summary>
    /// Constructs a custom serializer for
    /// <see cref="CustomPropertyDescriptorCollection"/>.
    /// </summary>
    public CustomPropertyDescriptorCollectionSerializer() {
    }
    /// <summary>
    /// Deserializes the specified code DOM object into an object.
    /// </summary>
    /// <param name="manager">A designer serialization manager for use during deserialization.</param>
    /// <param name="codeDomObject">The object to deserialize. This object is
    /// typically a <see cref="CodeExpression"/>, but can also be a
    /// <see cref="CodeStatement"/>
    /// , <see cref="CodeStatementCollection"/>, or any object from which
    /// useful design information can be obtained.</param>
    /// <returns>An object that is represented by the code DOM object.</returns>
    /// <seealso cref="CodeDomSerializer.Deserialize"/>
    public override object Deserialize
      (IDesignerSerializationManager manager,
      object codeDomObject) {
      // Deserialization is handed unchanged to the serializer registered for the collection's base
      // type.
      CodeDomSerializer baseSerializer =
        (CodeDomSerializer)manager.GetSerializer(typeof(
          CustomPropertyDescriptorCollection).BaseType,
          typeof(
          System.ComponentModel.Design.Serialization.CodeDomSerializer));
      return baseSerializer.Deserialize(manager, codeDomObject);
    }

    /// <summary>
    /// Serializes the specified data.
    /// </summary>
    /// <param name="manager">A designer serialization manager for use during
    /// serialization.</param>
    /// <param name="value">The object to serialize.</param>
    /// <returns>A CodeDom object that represents the serialized object.</returns>
    /// <seealso cref="CodeDomSerializer.Serialize"/>
    public override object Serialize(IDesignerSerializationManager manager, object value) {
      CodeDomSerializer baseSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(
          CustomPropertyDescriptorCollection).BaseType,
          typeof(
          System.ComponentModel.Design.Serialization.CodeDomSerializer));
      CodeStatementCollection statements = new CodeStatementCollection();
      CustomPropertyDescriptorCollection col = (CustomPropertyDescriptorCollection)value;
      // Each generated call is made on the expression that already refers to this collection in
      // the generated code.
      CodeExpression assignment = GetExpression(manager, value);
      foreach (PropertyDescriptor p in col) {
        CustomPropertyDescriptor prop = p as CustomPropertyDescriptor;
        // Entries that are not CustomPropertyDescriptor are not written, so they are absent after
        // reload.
        if (prop != null) {
          CodeExpression param1 = new CodePrimitiveExpression(p.Name);
          CodeTypeOfExpression param2
            = new CodeTypeOfExpression(prop.PropertyType);
          // A primitive default is emitted as a literal cast to the property type, so the
          // generated call passes exactly that type; other defaults are serialized as expressions.
          CodeExpression param3 = prop.PropertyType.IsPrimitive ?
            (CodeExpression)new CodeCastExpression(prop.PropertyType,
            new CodePrimitiveExpression(prop.DefaultValue)) :
            SerializeToExpression(manager, prop.DefaultValue);

          // Each entry becomes a call of the form Add(name, typeof(type), default) on the
          // collection.
          CodeMethodInvokeExpression add = new CodeMethodInvokeExpression();
          add.Method = new CodeMethodReferenceExpression(assignment, "Add");
          add.Parameters.Add(param1);
          add.Parameters.Add(param2);
          add.Parameters.Add(param3);
          statements.Add(new CodeExpressionStatement(add));
        }
      }
      return statements;
    }
  }
}

// <summary>
// Namespace ILOG.Views.Gantt contains the Gantt framework source code.
// </summary>
namespace ILOG.Views.Gantt {
  // <exclude/>
  class NamespaceDoc
  {
  }
}

using System.Runtime.CompilerServices;

// The gantt views derive from the table and reach its internal members (licence validation,
// design host, initialization state).
[assembly: InternalsVisibleTo("ILOGViewsGantt")]
[assembly: InternalsVisibleTo("Tests")]

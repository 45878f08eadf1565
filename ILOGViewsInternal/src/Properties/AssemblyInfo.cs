using System.Runtime.CompilerServices;

// The gantt library's parts use the internal helpers of this assembly.
[assembly: InternalsVisibleTo("ILOGViewsWindowsForms")]
[assembly: InternalsVisibleTo("ILOGViewsGantt")]
[assembly: InternalsVisibleTo("Tests")]

using System.Runtime.CompilerServices;

// Make the internals visible to the test project
[assembly: InternalsVisibleTo("ExcelCellPropertiesTests")]

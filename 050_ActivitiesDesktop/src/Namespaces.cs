// Namespaces the files import for nothing they still use.
namespace BR.PerformanceProvider { }

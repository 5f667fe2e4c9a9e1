// Namespaces that managers import; nothing in them is used yet.
namespace PMSBL.Helper { }
namespace PMSBL.QueryString { }
namespace PMSBL.Entity.Report { }
namespace System.MyExtensionMethods { }

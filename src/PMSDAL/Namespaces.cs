// Namespaces of the data access layer that managers import; nothing in them is used yet.
namespace PMSDAL.Utils { }
namespace PMSDAL.Transaction { }
namespace PMSDAL.TableAdapters { }
namespace DataAccess.UDT { }

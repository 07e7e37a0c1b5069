// Namespaces of the original project that files here import with `using` but take no type from.
namespace Com.BRATEVEL.ACR.Ads { }
namespace Com.BRATEVEL.ACR.Data { }
namespace Com.BRATEVEL.ACR.IAP.GooglePlay { }
namespace Com.BRATEVEL.BRATEVELLib.Data { }
namespace Com.BRATEVEL.TouchCore { }
namespace Com.BRATEVEL.UI { }
namespace Com.BRATEVEL.UnityLib.Event { }
namespace UnityLib { }

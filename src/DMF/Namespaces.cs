// Namespaces of the program that the library's files import but take no type from.
namespace DMF.Configuration2 { }
namespace DMF.Data.DataSetConverter { }
namespace DMF.DocEngine.Data { }
namespace DMF.Report { }
namespace DMF.Document.Operation { }
namespace DMF.Common.Classes { }

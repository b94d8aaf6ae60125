// Namespaces that some files import but take nothing from; declaring them is enough for the usings.
namespace Data.CofigData { }
namespace Framework.Config { }
namespace Framework.NodeUI { }
namespace RabbitStory.Constant { }
namespace MarchandiseCode { }

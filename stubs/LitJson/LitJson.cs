// Stand-in for LitJson: the game only names the namespaces LitJson and LitJSON (in `using` lines);
// a namespace exists only with a type in it, hence one placeholder type in each.
namespace LitJson { internal class Placeholder { } }
namespace LitJSON { internal class Placeholder { } }

// Stand-in for Rewired's controller template interfaces (IFlightPedalsTemplate, in src, derives from them).
namespace Rewired
{
	public interface IControllerTemplate
	{
	}

	public interface IControllerTemplateAxis
	{
	}
}

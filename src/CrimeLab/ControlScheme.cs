// The kinds of camera control a camera point can ask CameraManager for, one per CameraControlScheme subclass.
namespace CrimeLab
{
	public enum ControlScheme
	{
		PivotControl,
		OrbitControl,
		PanControl,
		ZoomPanControl,
	}
}

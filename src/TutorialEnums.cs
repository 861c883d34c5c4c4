/// <summary>
/// Steps of the tutorial overlays.
/// </summary>
public class TutorialEnums {
	public enum TTEx { E01_ShowTrackSelect }
}

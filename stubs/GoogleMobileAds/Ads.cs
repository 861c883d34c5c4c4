// Stand-in for the Google Mobile Ads plug-in (not its code): there is no ad network here, so every
// ad loads at once as a blank ad, showing or hiding it is printed as "[ads] ...", and a fullscreen
// ad closes as soon as it is shown.
using System;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public Builder AddTestDevice(string deviceId) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition { Top }

	/// <summary>
	/// What the banner and the interstitial share here: the events, the load and the show.
	/// </summary>
	public abstract class Ad
	{
		readonly string _kind, _adUnitId;
		bool _loaded;

		protected Ad(string kind, string adUnitId) { _kind = kind; _adUnitId = adUnitId; }

		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<EventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosing;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<EventArgs> AdLeftApplication;

		public void LoadAd(AdRequest request)
		{
			_loaded = true;
			AdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public bool IsLoaded() { return _loaded; }

		public void Show()
		{
			Console.WriteLine("[ads] show " + _kind + " " + _adUnitId);
			// A fullscreen ad is spent once shown; with nobody here to look at it, it closes at once.
			if (this is InterstitialAd)
			{
				_loaded = false;
				AdOpened?.Invoke(this, EventArgs.Empty);
				AdClosed?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public class BannerView : Ad
	{
		public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base("banner", adUnitId) { }

		public void Hide() { Console.WriteLine("[ads] hide banner"); }
	}

	public class InterstitialAd : Ad
	{
		public InterstitialAd(string adUnitId) : base("interstitial", adUnitId) { }
	}
}

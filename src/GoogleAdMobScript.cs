using UnityEngine;
using System;

using GoogleMobileAds.Api;


public class GoogleAdMobScript : MonoBehaviour
{
	public const int AD_BANNER = 1,
					AD_FULLSCREEN = 2;
	static int		adType = 0;
		
	static public void Request( int adUnitType = AD_FULLSCREEN ) {
		if( adType == adUnitType ) return;
		
		if( adType == AD_BANNER ) {
			bannerView.Hide();
		}

		adType = adUnitType;
		if( adType == AD_FULLSCREEN ) {
			_requestInterstitial();
		} else {
			_requestBanner();
		}	
	}
	
	static AdRequest _createAdRequest() {
		return new AdRequest.Builder()
			.AddTestDevice("SIMULATOR")
			.Build();
	}
	
	static public void Show() {
		if( adType == AD_FULLSCREEN ) {
			if( adsLoaded ) {
				interstitial.Show();
			}
		} else {
			if( bannerLoaded ) {
				bannerView.Show();
			}
		}
	}
	
	static public void Hide() {
		if( adType == AD_BANNER && bannerLoaded ) {
			bannerView.Hide();
		}
	}
	
	static BannerView bannerView;
	
	static void _requestBanner() {
		if( bannerView == null ) {
			#if UNITY_ANDROID
			string adUnitID = "ANDROID_BANNER_AD_UNIT_ID";
			#elif UNITY_IPHONE
			string adUnitID = "IOS_BANNER_AD_UNIT_ID";
			#else
			string adUnitID = "unexpected_platform";
			#endif     
			
			bannerView = new BannerView( adUnitID, AdSize.SmartBanner, AdPosition.Top );
			
			// Register for ad events.
	        bannerView.AdLoaded += HandleAdLoaded;
	        bannerView.AdFailedToLoad += HandleAdFailedToLoad;
	        bannerView.AdOpened += HandleAdOpened;
	        bannerView.AdClosing += HandleAdClosing;
	        bannerView.AdClosed += HandleAdClosed;
	        bannerView.AdLeftApplication += HandleAdLeftApplication;	   
	        
	        bannerView.LoadAd( _createAdRequest() );
		} else {
			if( !bannerLoaded ) {
				bannerView.LoadAd( _createAdRequest() );
			}
		}
	}
		
	static void HandleAdLoaded(object sender, EventArgs args)
	{
		bannerLoaded = true;
		Debug.Log("Banner Ad. loaded");
	}
	
	static void HandleAdFailedToLoad(object sender, EventArgs args)
	{
		bannerLoaded = false;
		Debug.Log("Banner Ad. failed to load...");
	}
	
	static void HandleAdOpened(object sender, EventArgs args)
	{
		bannerOpened = true;
	}
	
	static void HandleAdClosing(object sender, EventArgs args)
	{
		
	}
	
	static void HandleAdClosed(object sender, EventArgs args)
	{
		bannerOpened = false;
	}
	
	static void HandleAdLeftApplication(object sender, EventArgs args)
	{
		
	}
	
	static InterstitialAd interstitial;
	
	static void _requestInterstitial() {
		if( interstitial == null ) {		
			#if UNITY_ANDROID
			string adUnitID = "ANDROID_INTERSTITIAL_AD_UNIT_ID";
			#elif UNITY_IPHONE
			string adUnitID = "IOS_INTERSTITIAL_AD_UNIT_ID";
			#else
			string adUnitID = "unexpected_platform";
			#endif	
			
			interstitial = new InterstitialAd( adUnitID );
			// Register for ad events.
			interstitial.AdLoaded += HandleInterLoaded;
			interstitial.AdFailedToLoad += HandleInterFailedToLoad;
			interstitial.AdOpened += HandleInterOpened;
			interstitial.AdClosing += HandleInterClosing;
			interstitial.AdClosed += HandleInterClosed;
			interstitial.AdLeftApplication += HandleInterLeftApplication;
			
			interstitial.LoadAd( _createAdRequest() );
		} else {
			if( !interstitial.IsLoaded() ) {
				interstitial.LoadAd( _createAdRequest() );
			}
		}
	}
	
	private static void HandleInterLoaded(object sender, EventArgs args)
	{
		adsLoaded = true;
		Debug.Log("Interstitial Ad. loaded");
	}
	
	private static void HandleInterFailedToLoad(object sender, EventArgs args)
	{
		
	}
	
	private static void HandleInterOpened(object sender, EventArgs args)
	{
		adsOpened = true;
	}
	
	private static void HandleInterClosing(object sender, EventArgs args)
	{
		
	}
	
	private static void HandleInterClosed(object sender, EventArgs args)
	{
		adsOpened = false;
		// A shown interstitial is spent: load the next one.
		adsLoaded = false;
		_requestInterstitial();
	}

	private static void HandleInterLeftApplication(object sender, EventArgs args)
	{
		
	}

	static bool	adsLoaded;
	static bool	adsOpened;
	static bool bannerLoaded;
	static bool bannerOpened; 
	
	
	void RaceFinishedEvent( Component sender ) {
		
	}

	void RaceFailedEvent( Component sender ) {

	}

	void OnRaceResultBannersEnded( Component sender ) {
		
	}
	
	void OnRaceResultFailedEnded( Component sender ) {
		
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

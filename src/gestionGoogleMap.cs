/*
 * Gives other scripts one static instance, set in Awake, through which they measure the distance
 * between two coordinates.
 */
using UnityEngine;
using System;

public class gestionGoogleMap : MonoBehaviour {

	public static gestionGoogleMap instance;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Great-circle distance in km between two points (haversine).
	/// </summary>
	public double CalcDistance(double lon1, double lat1, double lon2, double lat2)
	{
		// Longitude comes before latitude for each point; degrees are turned into radians here.
		double dLat = (lat2 - lat1) * Math.PI / 180;
		double dLon = (lon2 - lon1) * Math.PI / 180;
		double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
			+ Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
		// Two points on the same meridian, one degree of latitude apart, give about 6371 × 0.01745
		// ≈ 111.2 km.
		return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
	}
}

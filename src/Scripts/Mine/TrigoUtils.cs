using UnityEngine;

public class TrigoUtils
{
    public TrigoUtils()
    {
    }
	
	/// <summary>
	/// Compute angle between two vectors
	/// </summary>
	/// <returns>pi value is between -180° and 180°</returns>
	public static float Angle(Vector2 from, Vector2 to)
	{
		float ang = Vector2.Angle(from, to);
		
		Vector3 cross = Vector3.Cross(from, to);
		
		if (cross.z < 0)
			ang = 360 - ang;
		
		return BetweenPiAndMinusPi(ang);
	}
	
	/// <summary>
	/// Indicates if a given angle is between to 2 others
	/// </summary>
	public static bool IsAngleBetween(float pAngle, float pAngleMin, float pAngleMax)
	{
		pAngle = BetweenPiAndMinusPi(pAngle);
		pAngleMin = BetweenPiAndMinusPi(pAngleMin);
		pAngleMax = BetweenPiAndMinusPi(pAngleMax);
		
		if (pAngleMin > pAngleMax)
		{
			if (pAngle > pAngleMin && pAngle < 180)
			{
				return true;
			}
			else if (pAngle > -180 && pAngle < pAngleMax)
			{
				return true;
			}
		} 
		else if (pAngle > pAngleMin && pAngle < pAngleMax)
		{
			return true;
		}
		
		return false;
	}
	
	private static float BetweenPiAndMinusPi(float pAngle)
	{
		while (pAngle < -180) pAngle += 360;
		while (pAngle > 180) pAngle -= 360;
		return pAngle;
	}
}

/*
 * Static helpers shared across the game: platform checks, logging asserts, screen-coordinate
 * flips, gizmo and debug-line drawing, float-to-text and hex conversions, degree-based angle math,
 * random picking, value snapping, axis lookups and frame-based damping. Most functions stand
 * alone, with a few chains: every circle and sphere drawer ends in DrawCircle, which depends on
 * GetPerpendicularVector. The Vector3 string builders share one static StringBuilder, and each
 * call clears it first. The damping helpers read Time.deltaTime, so they are meant to be called
 * once per frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public static class Misc
{
	// ////////////////////////////////////////////////////////////////////
	// Return true if the current platform is mobile (IOS, android)
	// ////////////////////////////////////////////////////////////////////
	public static bool IsMobilePlatform()
	{
		// Application.platform reports the running player, so the editor returns false even when a
		// mobile build target is selected.
		return ( Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.Android );
	}

	// ////////////////////////////////////////////////////////////////////
	// Custom assert function
	// Usage: Misc.Assert(condition, "Error log");
	// ////////////////////////////////////////////////////////////////////
	public static void Assert(bool test, string errorMessage)
	{
		// A failed check only logs an error; execution continues and no exception is thrown.
		if ( test == false )
		{
            Debug.LogError(errorMessage);
		}
	}

	// ////////////////////////////////////////////////////////////////////
	// Assert but no message
	// ////////////////////////////////////////////////////////////////////
	public static void Assert(bool test)
	{
		if ( test == false )
		{
			Assert(test, "ASSERT");
		}
	}

	public static Vector3 m_editorCameraForward = Vector3.forward;

	/// <summary>
	/// Reused by the Vector3 string builders to avoid allocating a builder per call; each one
	/// resets Length to 0 before writing, and ToString returns a separate string.
	/// </summary>
	private static StringBuilder m_strBuffer = new StringBuilder();
	
	// ////////////////////////////////////////////////////////////////////
	// Input functions
	// ////////////////////////////////////////////////////////////////////
	public static Vector2 InputReverseY(Vector2 v)
	{
		// Converts between bottom-left and top-left screen origins; with Screen.height 600, y 100
		// becomes 500, and applying it twice gives back the original.
		v.y = Screen.height - v.y;
		return v;
	}
	
	public static Rect InputReverseY(Rect r)
	{
		// The height is also subtracted so that the same screen area is described from the other
		// origin. For example, with height 600, a rect at y 100 with height 50 (100..150) becomes
		// y 450 (450..500).
		r.y = Screen.height - r.y - r.height;
		return r;
	}

	// ////////////////////////////////////////////////////////////////////
	// Gizmo functions
	// ////////////////////////////////////////////////////////////////////	
	public static void GizmosDrawArrow(Transform start, Transform end, Color color)
	{
		// A missing end point skips drawing silently.
		if ( start == null || end == null ) return;
		
		Vector3 diff = ( end.position - start.position );
		// The arrow is split at 60% of the way from start to end.
		Vector3 middle = start.position + 0.6f * diff;
		
		Gizmos.color = color;
		Gizmos.DrawLine(start.position, middle);
		
		// The second part is drawn at 60% brightness with alpha 1, which shows the direction from
		// start to end.
		Gizmos.color = new Color(0.6f * color.r, 0.6f * color.g, 0.6f * color.b);
		Gizmos.DrawLine(middle, end.position);
		
		// Resets the Gizmos color so later gizmo drawing does not inherit the arrow color.
		Gizmos.color = Color.white;
	}

	// ////////////////////////////////////////////////////////////////////
	// String functions
	// ////////////////////////////////////////////////////////////////////
	public static string GetVector3Str(Vector3 v)
	{
		m_strBuffer.Length=0;
		m_strBuffer.Append("(");
		m_strBuffer.Append(v.x);
		m_strBuffer.Append(",");
		m_strBuffer.Append(v.y);
		m_strBuffer.Append(",");
		m_strBuffer.Append(v.z);
		m_strBuffer.Append(")");
		
		
		// Each component is then also appended as eight hex digits of its raw bytes, in the
		// machine's byte order.
		AppendFloatToStr(ref m_strBuffer, v.x);
		m_strBuffer.Append(",");
		AppendFloatToStr(ref m_strBuffer, v.y);
		m_strBuffer.Append(",");
		AppendFloatToStr(ref m_strBuffer, v.z);
		return m_strBuffer.ToString();
	}
	
	public static string GetVector3StrAsFloats(Vector3 v)
	{
		m_strBuffer.Length=0;
		m_strBuffer.Append("(");
		// Append(float) formats with the current culture, so the decimal separator follows the
		// system locale.
		m_strBuffer.Append(v.x); 
		m_strBuffer.Append(", ");
		m_strBuffer.Append(v.y);
		m_strBuffer.Append(", ");
		m_strBuffer.Append(v.z);
		m_strBuffer.Append(")");
		return m_strBuffer.ToString();
	}
	
	public static string GetVector3StrAsDouble(Vector3 v)
	{
		m_strBuffer.Length=0;
		m_strBuffer.Append("(");
		// Widening to double prints the float's exact binary value with more digits, so 0.1f
		// appears as 0.100000001490116.
		m_strBuffer.Append((Double)v.x); 
		m_strBuffer.Append(", ");
		m_strBuffer.Append((Double)v.y);
		m_strBuffer.Append(", ");
		m_strBuffer.Append((Double)v.z);
		m_strBuffer.Append(")");
		return m_strBuffer.ToString();
	}
	
	public static string GetFloatStr(float f)
	{
		// convert it to bytes
		byte[] val = BitConverter.GetBytes(f);
		string s = string.Empty;
		// Each byte becomes two lowercase hex digits in BitConverter order, so 1.0f gives
		// "0000803f" on a little-endian machine.
		foreach (byte b in val) s += b.ToString("x2");
		return s;
	}
	
	public static void AppendFloatToStr(ref StringBuilder strBuffer, float f)
	{
		// convert it to bytes
		byte[] val = BitConverter.GetBytes(f);
		foreach (byte b in val) strBuffer.Append(b.ToString("x2"));
	}
	
	public static string ConvertFloatToHexString(float fValue)
	{
		byte[] buff = BitConverter.GetBytes(fValue);
		StringBuilder Hex = new StringBuilder();
		
		foreach (byte b in buff) 
		{
			// Same byte order as GetFloatStr, but the hex digits are uppercase.
			Hex.Append(b.ToString("X2"));
		}
		
		return Hex.ToString();
	}
	
	public static float ConvertHexStringToFloat(string hexString)
	{
		// The text is parsed as one int and its bytes are reversed on little-endian machines. This
		// round-trips ConvertFloatToHexString output: "0000803F" gives 0x0000803F, whose bytes are
		// 3F 80 00 00, reversed to 00 00 80 3F, which reads back as 1.0f. More than eight hex
		// digits overflow int.Parse.
		int val = int.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
		byte[] buff = BitConverter.GetBytes(val);
			
		if (BitConverter.IsLittleEndian) 
		{
			Array.Reverse(buff);
		}
			
		float value = BitConverter.ToSingle(buff, 0);
		return value;
	}

	// ////////////////////////////////////////////////////////////////////
	// Compare two floats
	// ////////////////////////////////////////////////////////////////////
	public static int Compare(float a, float b)
	{
		// Uses exact equality with no tolerance; a NaN argument fails both tests and returns -1.
		if(a == b)
			return 0;
		else
		{
			if(a > b)
				return 1;
			else
				return -1;
		}
	}

	// ////////////////////////////////////////////////////////////////////
	// Angle functions
	// ////////////////////////////////////////////////////////////////////
	public static float MoveTowardsAngle(float currentAngle, float finalAngle, float deltaMax)
	{
		float newAngle = currentAngle;
		// DeltaAngle gives the signed shortest difference; when the raw difference is exactly
		// -180, the next step forces a negative turn.
		float deltaAngle =  Mathf.DeltaAngle(currentAngle, finalAngle);
		
		if (finalAngle - currentAngle == -180)
		   deltaAngle = -180;
		
		// Within one step the target is taken exactly, otherwise the angle moves deltaMax toward
		// it. For example, 350 toward 10 with deltaMax 5 gives 355, and 358 toward 2 gives 2. The
		// result is then wrapped into 0..360, so 355 + 5 becomes 0.
		if (Mathf.Abs(deltaAngle) < deltaMax)
		{
		    newAngle = finalAngle;
		}
		else
		{
			if (deltaAngle <= 0)
			   newAngle -= deltaMax;
			else   
			   newAngle += deltaMax;
		}
		
		// Remets l'angle entre 0 et 360
		newAngle = (newAngle + 3600) % 360;
		return newAngle;
	}

	// //////////////////////////////////////////////////////////////////////
	// Convert from Degrees to Radians
	// //////////////////////////////////////////////////////////////////////
	public static float DegreesToRadians(float degrees)
	{
		return degrees * Mathf.PI / 180.0f;
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Convert from Radians to Degrees
	// //////////////////////////////////////////////////////////////////////
	public static float RadiansToDegrees(float radians)
	{
		return radians * 180.0f / Mathf.PI;
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Check if toTest is between f1 and f2
	// //////////////////////////////////////////////////////////////////////	
	public static bool FloatIsBetween(float toTest, float f1, float f2)
	{
		// Bounds may be given in either order and are inclusive, so (5, 10, 0) is true.
		return (f1 <= toTest && toTest <= f2) || (f1 >= toTest && toTest >= f2);
	}

	// //////////////////////////////////////////////////////////////////////
	// Misc functions
	// //////////////////////////////////////////////////////////////////////	
	public static T GetParentOfType<T>(Transform transform) where T : Component
	{
		// The loop uses Unity's object-to-bool conversion and starts at the parent. The
		// transform's own components are never checked, and the search stops after the root,
		// returning null.
		while (transform = transform.parent)
		{
			T comp = transform.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		
		return default(T);
	}

	// Union of the bounds of every renderer in the hierarchy; false when there is none
	public static bool get_bounds(Transform root, out Bounds bounds)
	{
		bounds = new Bounds();
		bool found = false;
		foreach (Renderer r in root.GetComponentsInChildren<Renderer>())
		{
			// The first renderer seeds the bounds instead of being encapsulated into the default
			// box at the origin, which would otherwise always be included.
			if (found)
			{
				bounds.Encapsulate(r.bounds);
			}
			else
			{
				bounds = r.bounds;
				found = true;
			}
		}
		return found;
	}

	public static bool IsInSphere(Vector3 spherePos, Vector3 objectPos, float radius)
	{
		Vector3 distance = spherePos - objectPos;
		// Comparing squared lengths avoids a square root; a point exactly on the surface counts as
		// inside.
		return (distance.sqrMagnitude <= radius * radius);
	}
	
	public static bool CompareList<T>(List<T> iList1, List<T> iList2)
	{
		// The comparison is order-sensitive and uses each element's Equals; a null list or a null
		// element in the first list throws.
		int count = iList1.Count;
		if (count == iList2.Count)
		{
			for (int i=0 ; i<count ; ++i)
			{
				if (!iList1[i].Equals(iList2[i]))
					return false;
			}
			return true;
		}
		return false;
	}

	// //////////////////////////////////////////////////////////////////////
	// Round a float with a certain precision
	// //////////////////////////////////////////////////////////////////////	
	public static float Round(float number, int precision)
	{
		// Math.Round rounds midpoints to even by default, so Round(2.5f, 0) gives 2. A precision
		// outside 0..15 throws ArgumentOutOfRangeException.
		return (float)Math.Round(number, precision);
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Instantiate a prefab as child of an object
	// //////////////////////////////////////////////////////////////////////
	public static T InstantiateAsChild<T>(T prefab, Component parent) where T : Component
	{
		T child = UnityEngine.Object.Instantiate(prefab) as T;
		// Setting transform.parent keeps the instance's world position, rotation and scale instead
		// of the prefab's local values.
		child.transform.parent = parent.transform; // parent transform
		
		return child;
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Duplication of Transform.GetComponentInChild but with a recursivity value
	// //////////////////////////////////////////////////////////////////////
	public static T GetComponentInChildren<T>(Transform t, int nbRecursivity) where T : Component
	{
		// All direct children are checked first, then each child's subtree in turn up to
		// nbRecursivity levels. A value of 1 means direct children only, and t's own components
		// are never checked.
		int childCount = t.GetChildCount();
		for (int i=0 ; i<childCount ; ++i)
		{
			Transform child = t.GetChild(i);
			T comp = child.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		
		if (nbRecursivity > 1)
		{
			for (int i=0 ; i<childCount ; ++i)
			{
				T comp = GetComponentInChildren<T>(t.GetChild(i), nbRecursivity - 1);
				if (comp != null)
					return comp;
			}
		}
		return null;
	}

	// //////////////////////////////////////////////////////////////////////
	// return an angle between 0 and 360
	// //////////////////////////////////////////////////////////////////////
	public static float GetAngle0To360(float value)
	{
		// Adding 3600 before the modulo keeps results non-negative for values above -3600; for
		// example, -90 gives 3510 % 360 = 270.
		return ((value + 3600) % 360);
	}
	
	// //////////////////////////////////////////////////////////////////////
	// return the sqr distance from a vector3 but with its y coordinate = 0
	// //////////////////////////////////////////////////////////////////////
	public static float SqrDistanceXZ(Vector3 v)
	{
		return v.x * v.x + v.z * v.z;
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Draw a sphere filled by 32 lines
	// //////////////////////////////////////////////////////////////////////	
	public static void DrawSphere(Vector3 center, float radius, Color color)
	{
		// Draws three 32-segment circles around the y, x and z axes, not a filled sphere.
		DrawCircleXZ(center, radius, color);
		DrawCircle(center, radius, Vector3.right, color);
		DrawCircle(center, radius, Vector3.forward, color);
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Draw a Circle
	// //////////////////////////////////////////////////////////////////////	
	public static void DrawOnScreenCircle(Vector3 center, float radius, Color color)
	{
		// A circle around the z axis lies in the XY plane.
		DrawCircle(center, radius, Vector3.forward, color);
	}
	
	public static void DrawCircleXZ(Vector3 center, float radius, Color color)
	{
		DrawCircle(center, radius, Vector3.up, color);
	}
	
	public static void DrawCircleXZ(Vector3 center, float radius, Color color,int segmentsCount)
	{
		DrawCircle(center, radius, Vector3.up, color,segmentsCount);
	}
	
	public static void DrawCircle(Vector3 center, float radius, Vector3 axis, Color color)
	{
		DrawCircle(center, radius, axis, color,32);
	}
	
	public static void DrawCircle(Vector3 center, float radius, Vector3 axis, Color color,int segmentsCount)
	{
		// The perpendicular vector has the same length as axis, so the circle radius is radius
		// times the axis length; unit axes give the exact radius.
		Vector3 xAxis = radius * GetPerpendicularVector(ref axis);
		
		Vector3 currentPos = center + xAxis;
		Vector3 nextPos = currentPos;
		
		float segmentSpan = 360f / segmentsCount;
		
		// This loop draws segmentsCount - 1 segments, and the final line closes the circle back to
		// the start. With 4 segments, the points are at 0, 90, 180 and 270 degrees, joined by four
		// lines.
		for (int i=1 ; i<segmentsCount ; ++i)
		{
			float angle = i * segmentSpan;
			currentPos = nextPos;
			nextPos = center + Quaternion.AngleAxis(angle, axis) * xAxis;
			Debug.DrawLine(currentPos, nextPos, color);
		}
		Debug.DrawLine(nextPos, center + xAxis, color);
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Draw a line from a position in the main camera
	// //////////////////////////////////////////////////////////////////////
	public static void DrawLineFromScreenPositions(Vector3 screenPosition1, Vector3 screenPosition2)
	{
		// These overloads fall through to the full version, which logs and returns when the camera
		// is null.
		DrawLineFromScreenPositions(Camera.mainCamera, screenPosition1, screenPosition2, Color.white);
	}
	
	public static void DrawLineFromScreenPositions(Vector3 screenPosition1, Vector3 screenPosition2, Color color)
	{
		DrawLineFromScreenPositions(Camera.mainCamera, screenPosition1, screenPosition2, color);
	}

	public static void DrawLineFromScreenPositions(Camera screenCamera, Vector3 screenPosition1, Vector3 screenPosition2)
	{
		DrawLineFromScreenPositions(screenCamera, screenPosition1, screenPosition2, Color.white);
	}

	public static void DrawLineFromScreenPositions(Camera screenCamera, Vector3 screenPosition1, Vector3 screenPosition2, Color color)
	{
		if(screenCamera == null)
		{
			Debug.LogError("camera is null");
			return;
		}
		// Both points are projected onto the near clip plane, so the world-space line lies just in
		// front of the camera.
		Vector3 v1 = screenCamera.ScreenToWorldPoint(new Vector3(screenPosition1.x, screenPosition1.y, screenCamera.nearClipPlane));
		Vector3 v2 = screenCamera.ScreenToWorldPoint(new Vector3(screenPosition2.x, screenPosition2.y, screenCamera.nearClipPlane));
		Debug.DrawLine(v1, v2, color);
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Return a vector perpedicular to the one in parameter
	// //////////////////////////////////////////////////////////////////////
	public static Vector3 GetPerpendicularVector(ref Vector3 v)
	{
		// Choose which solution according to the coordinate returning in the bigger vector
		if (v.x != 0)
			return new Vector3(v.y, -v.x, 0) * Mathf.Sqrt(1 + v.z * v.z / (v.x * v.x + v.y * v.y));
		else if (v.y != 0)
			return new Vector3(0, v.z, -v.y) * Mathf.Sqrt(1 + v.x * v.x / (v.z * v.z + v.y * v.y));
		else if (v.z != 0)
			return new Vector3(-v.z, 0, v.x) * Mathf.Sqrt(1 + v.y * v.y / (v.x * v.x + v.z * v.z));
		else
		{
			// A zero vector logs an error and returns zero. In the branches above, the
			// swapped-component vector is scaled by sqrt(1 + other² / used²) so that its length
			// equals v's; for example, (3, 4, 0) gives (4, -3, 0), whose length is 5.
			Debug.LogError("Null vector passed to GetPerpendicularVector.\n");
			return Vector3.zero;
		}
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Tells if a given type is equal or derived from another 
	// Note: this warkaround is necessary because "typeof(T) == typeof(MyType)" does not works
	// //////////////////////////////////////////////////////////////////////
	public static bool IsSameOrSubClass(Type a, Type b)
	{
		// IsSubclassOf ignores interfaces, so a class implementing interface b returns false.
		return (a == b) || a.IsSubclassOf(b);
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Returns a random value between two array indexes
	// //////////////////////////////////////////////////////////////////////
	public static T PickRandomElementInArray<T>(T[] array)
	{
		// The integer Range excludes its maximum, so every index from 0 to Length - 1 can be
		// picked; an empty array makes the index out of range.
		return array[UnityEngine.Random.Range(0, array.Length)];
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Returns a random value between two array indexes
	// //////////////////////////////////////////////////////////////////////
	public static T PickRandomElementInList<T>(List<T> list)
	{
		return list[UnityEngine.Random.Range(0, list.Count)];
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Returns a random non empty sub list
	// //////////////////////////////////////////////////////////////////////
	public static List<T> GetRandomNonEmptySubList<T>(List<T> list)
	{
		// The integer Range excludes list.Count, so for lists of two or more the sub list holds
		// between 1 and Count - 1 elements and is never the whole list.
		int subListElemCount = UnityEngine.Random.Range(1, list.Count);
		return GetRandomSubList(list, subListElemCount);
	}
	
	public static List<T> GetRandomSubList<T>(List<T> list, int subListElemCount)
	{
		// Picks are made from a copy, so the caller's list is untouched. Each pick is removed from
		// the copy, so no entry is chosen twice. Asking for more elements than the list holds ends
		// up picking from an empty list and fails.
		List<T> tempList = new List<T>(list);
		List<T> chosenElements = new List<T>();
		for (int i = 0 ; i < subListElemCount ; ++i)
		{
			T chosenElement = PickRandomElementInList(tempList);
			chosenElements.Add(chosenElement);
			tempList.Remove(chosenElement);
		}
		return chosenElements;
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Snap value to the nearest valid one
	// //////////////////////////////////////////////////////////////////////
	public static float Snap(float value, float[] validValues)
	{
		// A strict less-than keeps the earlier value on ties; an empty array throws.
		float minDeltaFound = Mathf.Abs(value - validValues[0]);
		int minIndex = 0;
		
		for (int i = 1 ; i < validValues.Length ; ++i)
		{
			float deltaFound = Mathf.Abs(value - validValues[i]);
			if (deltaFound < minDeltaFound)
			{
				minDeltaFound = deltaFound;
				minIndex = i;
			}
		}
		return validValues[minIndex];
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Snap value to the weighted nearest valid one
	// //////////////////////////////////////////////////////////////////////
	public static float Snap(float value, float[] validValues, float[] weights)
	{
		// Each distance is divided by its weight, so heavier values attract from farther away. For
		// example, with value 4, valid values {0, 10} and weights {1, 3}, the scores are 4 and 2,
		// so 10 is chosen. A zero weight divides by zero, and weights must be at least as long as
		// validValues.
		float minDeltaFound = Mathf.Abs(value - validValues[0]) / weights[0];
		int minIndex = 0;
		
		for (int i = 1 ; i < validValues.Length ; ++i)
		{
			float deltaFound = Mathf.Abs(value - validValues[i]) / weights[i];
			if (deltaFound < minDeltaFound)
			{
				minDeltaFound = deltaFound;
				minIndex = i;
			}
		}
		return validValues[minIndex];
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Returns the homogene position on the screen in term of percentage
	// //////////////////////////////////////////////////////////////////////
	public static Vector2 GetHomogeneScreenPosition(Vector2 absoluteScreenPosition)
	{
		// Gives fractions of the screen size; for example, x 960 on a 1920-wide screen gives 0.5.
		return new Vector2(absoluteScreenPosition.x / Screen.width, absoluteScreenPosition.y / Screen.height);
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Wrap angle to -180 - 180 
	// //////////////////////////////////////////////////////////////////////
	public static float WrapAngle(float angle)
	{
		// The result lies in (-180, 180]; for example, 540 gives 180 and -180 also gives 180.
		while (angle <= -180) 
			angle += 360;
		
		while (angle > 180)
			angle -= 360;
		
		return angle;
	}
	
	// //////////////////////////////////////////////////////////////////////
	// return the vector from the provided axis
	// //////////////////////////////////////////////////////////////////////
	public static Vector3 GetVector3FromTransformAxis(TransformAxis axis)
	{
		switch (axis)
		{
		case TransformAxis.X:
			return Vector3.right;
		case TransformAxis.Y:
			return Vector3.up;
		case TransformAxis.Z:
			return Vector3.forward;
		case TransformAxis.invX:
			return Vector3.left;
		case TransformAxis.invY:
			return Vector3.down;
		case TransformAxis.invZ:
			return Vector3.back;
		default:
			// Any value outside the six named axes falls back to the right vector.
			return Vector3.right;
		}
	}
	
	// //////////////////////////////////////////////////////////////////////
	// return the axis from a Quaternion which have the same orientation as a vector
	// //////////////////////////////////////////////////////////////////////
	public static TransformAxis GetClosestAxisToVector(Quaternion orientation, Vector3 vector)
	{
		// The two arrays are parallel by index. The axis whose rotated direction has the largest
		// dot product with vector wins, and ties keep the earlier entry, so a zero vector returns
		// X.
		TransformAxis[] transformAxis = {TransformAxis.X, TransformAxis.Y, TransformAxis.Z, TransformAxis.invX, TransformAxis.invY, TransformAxis.invZ};
		Vector3[] vectors = {orientation * Vector3.right, orientation * Vector3.up, orientation * Vector3.forward, orientation * Vector3.left, orientation * Vector3.down, orientation * Vector3.back};
		
		float maxDot = Vector3.Dot(vectors[0], vector);
		TransformAxis chosenAxis = transformAxis[0];
		
		for (int i = 1 ; i < transformAxis.Length ; ++i)
		{
			float currentDot = Vector3.Dot(vectors[i], vector);
			if (currentDot > maxDot)
			{
				maxDot = currentDot;
				chosenAxis = transformAxis[i];
			}
		}
		return chosenAxis;
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Return inverse axis
	// //////////////////////////////////////////////////////////////////////
	public static TransformAxis GetInverseAxis(TransformAxis axis)
	{
		switch(axis)
		{
		case(TransformAxis.X):
			return TransformAxis.invX;
		case(TransformAxis.Y):
			return TransformAxis.invY;
		case(TransformAxis.Z):
			return TransformAxis.invZ;
		case(TransformAxis.invX):
			return TransformAxis.X;
		case(TransformAxis.invY):
			return TransformAxis.Y;
		case(TransformAxis.invZ):
			return TransformAxis.Z;
		default:
			return TransformAxis.X;
		}
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Return adjacent axis
	// //////////////////////////////////////////////////////////////////////
	public static List<TransformAxis> GetAdjacentAxis(TransformAxis axis)
	{
		List<TransformAxis> axisList= new List<TransformAxis>{TransformAxis.X, TransformAxis.Y, TransformAxis.Z,
			TransformAxis.invX, TransformAxis.invY, TransformAxis.invZ};
		// Removing the axis and its opposite leaves the four perpendicular axes, kept in X, Y, Z,
		// invX, invY, invZ order.
		TransformAxis inverseAxis = GetInverseAxis(axis);
		axisList.Remove(axis);
		axisList.Remove(inverseAxis);
		return axisList;
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Choose a value among an array depending of the chance of each one
	// //////////////////////////////////////////////////////////////////////
	public static int ChooseRandomValue(float[] choicesProbabilities)
	{
		// Walks running sums of the probabilities until the random value no longer exceeds the
		// sum. For example, with {0.2, 0.5, 0.3} and a roll of 0.6, the sums are 0.2 and then 0.7,
		// so index 1 is returned. The last index is returned whenever every earlier sum is
		// exceeded, so the final entry does not need to make the total exactly 1.
		float randomValue = UnityEngine.Random.Range(0f, 1f);
		
		float weightsSum = choicesProbabilities[0];
		int i = 0;
		for (; i < choicesProbabilities.Length-1 && randomValue > weightsSum ; ++i, weightsSum += choicesProbabilities[i])
		{}
		
		return i;
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Perform a linear interpolation between two float values
	// //////////////////////////////////////////////////////////////////////
	public static float Lerp(float start, float end, float blend)
	{
		// No clamping is applied, so a blend outside 0..1 extrapolates past start or end.
		return start * (1-blend) + end * blend;
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Returns the 3d vector from the 2d vector
	// //////////////////////////////////////////////////////////////////////
	public static Vector3 ToVector3(Vector2 vector2)
	{
		// The 2D x maps to world z and the 2D y to world y, with world x set to 0; ToVector2
		// reverses this mapping and drops x.
		return new Vector3(0, vector2.y, vector2.x);
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Returns the 2d vector from the 3d vector
	// //////////////////////////////////////////////////////////////////////
	public static Vector2 ToVector2(Vector3 vector3)
	{
		return new Vector2(vector3.z, vector3.y);
	}
	
	// //////////////////////////////////////////////////////////////////////
	// Damp a float
	// //////////////////////////////////////////////////////////////////////
	public static float DampFloat(float current, float target, float smoothDuration)
	{
		// The step ratio is the fraction of smoothDuration that this frame covers, clamped to 1,
		// and a zero duration snaps straight to the target. For example, deltaTime 0.02 with
		// smoothDuration 0.1 moves 20% of the remaining gap.
		float ratio = smoothDuration == 0? 1 : Mathf.Clamp01(Time.deltaTime / smoothDuration);
		return current * (1 - ratio) + target * ratio;
	}

	public static Vector3 DampVector3(Vector3 current, Vector3 target, float smoothDuration)
	{
		float ratio = smoothDuration == 0? 1 : Mathf.Clamp01(Time.deltaTime / smoothDuration);
		return current * (1 - ratio) + target * ratio;
	}

	public static Quaternion DampOrientation(Quaternion current, Quaternion target, float smoothDuration)
	{
		float ratio = smoothDuration == 0? 1 : Mathf.Clamp01(Time.deltaTime / smoothDuration);
		// Uses the same frame ratio as DampFloat, applied through a spherical blend between the
		// orientations.
		return Quaternion.Slerp(current, target, ratio);
	}
	
	
	// //////////////////////////////////////////////////////////////////////
	// SPLINE
	// //////////////////////////////////////////////////////////////////////
	public static Quaternion AxesToQuaternion(Vector3 forward, Vector3 up)
	{
		// Get the original axes computed from our quaternion
		Quaternion target = Quaternion.FromToRotation(Vector3.forward, forward);
		// After aligning forward, this measures how far the resulting up vector must roll about
		// forward to reach the requested up. The sign of the cross product along forward gives the
		// roll direction, and the roll is then applied around the local z axis.
		Vector3 UpPosition = target * Vector3.up;
		float roll = Vector3.Angle(UpPosition, up);
		if (Vector3.Dot(Vector3.Cross(UpPosition, up), forward) < 0)
			roll = -roll;
		
		target *= Quaternion.Euler(0, 0, roll);
		return target;
	}
}

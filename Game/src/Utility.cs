/*
 * Collects shared helpers: a bounce simulator for falling y values, screen clamping for NGUI
 * widgets, mesh UV shifting, score formatting, and interpolation of numbers, vectors and colours.
 * It also holds simple in-place sorts, list filters and projections, a seeded letter code built
 * from a user id, and a pool of reusable GameObjects. Most members are independent of each other.
 * The interpolation family is the exception: segment Lerp, LerpVector, LerpColor and BlendVectors
 * all build on the scalar Lerp. GameObjectPool tracks every object it creates in its free and used
 * lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

// Interpolation stuffs:
public static class Utility
{
    /// <summary>
    /// Simulates an object falling under gravity and bouncing on a floor at endY, one frame per
    /// Update call; gravity is negative, so falling means decreasing y. Activate sets the floor and
    /// randomises this run's bounciness and bounce count. Callers then pass the current y to Update
    /// each frame and apply the value it returns.
    /// </summary>
    public class GravityHelper
    {
        public float gravity = -9.8f;
        public float maxSpeed = 10000.0f;
        public float restitution = 0.5f;
        /// <summary>
        /// Half-width of the random range around restitution; zero or less keeps restitution
        /// unchanged.
        /// </summary>
        public float variance = 0.1f;
        public int minBounces = 3;
		public int maxBounces = 6;

		private float endY;
		private float velocity;

		private float activeRestitution;
		private int numBounces;
		private int bounceLimit;
	
		public bool IsActive { get; private set; }

		public GravityHelper()
		{
			IsActive = false;
		}
	
		public void Activate(float end)
		{
			this.endY = end;
			this.velocity = 0;
			this.numBounces = 0;
			IsActive = true;
			activeRestitution = restitution;
			// With restitution 0.5 and variance 0.1, each run bounces back with a factor between
			// 0.4 and 0.6.
			if(variance > 0)
				activeRestitution = UnityEngine.Random.Range(restitution-variance, restitution+variance);

			bounceLimit = maxBounces;
			// The integer Random.Range excludes its maximum, so the defaults 3 and 6 give a limit
			// of 3, 4 or 5 bounces.
			if(maxBounces > minBounces)
				bounceLimit = UnityEngine.Random.Range(minBounces,maxBounces);
		}
	
		public float Update(float currentY)
		{
			// Before Activate, or after the last bounce, the input is returned unchanged.
			if(IsActive == false)
				return currentY;
			
			float deltaTime = Time.deltaTime;
			// A constant-acceleration step: with velocity 0, gravity -9.8 and a 0.1 second frame,
			// y drops by 0.049.
			float deltaY = (this.velocity * deltaTime) + (0.5f * this.gravity * deltaTime * deltaTime);
			float newY = currentY + deltaY;

			if(newY < endY)
			{
				++numBounces;
				
				// The landing frame still returns the bounced position; later calls return their
				// input.
				if(numBounces >= bounceLimit)
					IsActive = false;

				//Calculate new deltaTime:
				float discriminant = (this.velocity * this.velocity) + (2f * this.gravity * (endY - currentY));
				if(discriminant < 0.0f)
				{
				    deltaTime = 0.0f;
				}
				else
				{
				    discriminant = (float)System.Math.Sqrt(discriminant);
				    deltaTime = ((-1f * this.velocity) + discriminant) / this.gravity;
				    // Takes the other root when the first one lies before this frame began.
				    if(deltaTime < 0.0f)
				    {
				        deltaTime = ((-1f * this.velocity) - discriminant) / this.gravity;
				    }
				}

				this.velocity += (this.gravity * deltaTime);
				// Reflects and damps the impact speed: hitting at -10 with restitution 0.5 leaves
				// the object rising at 5.
				this.velocity *= -activeRestitution;

				//Calculate new y:
				deltaTime = Math.Max(Time.deltaTime - deltaTime, 0.0f);
				newY = endY + (this.velocity * deltaTime) + (0.5f * this.gravity * deltaTime * deltaTime);
			}
			else
			{
				currentY += deltaY;
			}

			this.velocity += (this.gravity * deltaTime);
			// Keeps the speed within plus or minus maxSpeed, which is 10000 by default.
			this.velocity = Mathf.Clamp(this.velocity, -this.maxSpeed, this.maxSpeed);

			return newY;
		} //end Update
	} //end GravityHelper
	
	
    /// <summary>
    /// ClampToScreen to the horizontal axis (prevents the widget from horizontal offscreen)
    /// Can take advantage of the optional scale parameter to give the widgets a small gap from the bounds
    /// </summary>
    public static void ClampToScreenX(Transform transform, float padForScale = 1)
    {
        ClampToScreenX(transform, transform.position, padForScale);
    }
    /// <summary>
    /// Clamps on both x and y, whatever the summary says. It measures the widget's bounds at the
    /// origin, offsets them by the requested position, and pushes that position back inside the
    /// main camera's viewport corners.
    /// </summary>
    public static void ClampToScreenX(Transform transform, Vector3 positionToClamp, float padForScale = 1)
    {
        //zero the z coord so we actually get the correct widget bounds
        positionToClamp.z = transform.position.z;
        // The transform is moved to the origin so the measured bounds are relative to it; the
        // clamped position overwrites it at the end.
        transform.position = Vector3.zero;
        Bounds widgetBounds = NGUIMath.CalculateAbsoluteWidgetBounds(transform);
        // Only values above 1 grow the bounds. A value of 1.2 makes them 20 percent larger about
        // their centre, leaving a margin at the screen edge.
        if(padForScale > 1)
            widgetBounds.size *= padForScale;
        Vector3 widgetMin = (widgetBounds.min + positionToClamp);
        Vector3 widgetMax = (widgetBounds.max + positionToClamp);

        Vector3 cameraMin = Camera.main.ViewportToWorldPoint(Vector3.zero);
        Vector3 cameraMax = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));

        // Example: if the camera's left edge is at -2 and the widget's left edge would be at -2.5,
        // the position moves right by 0.5.
        if(cameraMin.x > widgetMin.x)
            positionToClamp.x += cameraMin.x - widgetMin.x;
        if(widgetMax.x > cameraMax.x)
            positionToClamp.x += cameraMax.x - widgetMax.x;
        if(cameraMin.y > widgetMin.y)
            positionToClamp.y += cameraMin.y - widgetMin.y;
        if(widgetMax.y > cameraMax.y)
            positionToClamp.y += cameraMax.y - widgetMax.y;
        
        transform.position = positionToClamp;
    }
    
    public static void OffsetUVs(Mesh mesh, Vector2 offset)
    {
        // Unity's mesh.uv returns a copy, so the shifted array has to be assigned back below.
        Vector2[] meshUVs = mesh.uv;
        for(int ctr = 0 ; ctr < meshUVs.Length ; ctr++)
        {
            meshUVs[ctr] += offset;
        }
        mesh.uv = meshUVs;
    }
    
    /// <summary>
    /// Tacks "," separators after sets of 3 digits
    /// Ex: 9999 -> "9,999"
    /// Used by the ScoreLabel widget in game.
    /// </summary>
    public static string GetScoreString(int score)
    {
        // Example: 1234567 has length 7, so commas go in after index 3 and then after index 0,
        // giving "1,234,567". Numbers of three digits or fewer get no comma.
        string toReturn = score.ToString();

        //go backwards so we can safely add the commades as we go along
        for(int ctr = toReturn.Length-4 ; ctr >= 0 ; ctr -= 3)
        {
            toReturn = toReturn.Insert(ctr+1, ",");
        }

        return toReturn;
    }
    
    /// <summary>
    /// Gets a Vector 3 that is perpendicular to the given vector.
    /// Specify either direction (-1, 1) for each version.
    /// </summary>
    public static Vector3 GetPerpendicular(Vector3 vec,float dir)
    {
        // Swaps x and y with a negation: (1, 0, 0) becomes (0, 1, 0) for dir 1 and (0, -1, 0) for
        // dir -1. z is only multiplied by dir.
        float temp = vec.x;
        vec.x = vec.y * -1.0f;
        vec.y = temp;
        vec *= dir;
        return vec;
    }

    [Serializable]
    public class LERP_DATA
    {
        public float x1;
        public float x2;
        public float y1;
        public float y2;

        public float Lerp(float X)
        {
            // Maps X from the range x1..x2 onto y1..y2. Mathf.Lerp clamps its factor to 0..1, so
            // an X outside the range yields y1 or y2.
            return Mathf.Lerp(y1, y2, (X - x1) / (x2 - x1));
        }
    }
    public static float Lerp(float t, float t0, float t1, float y0, float y1)
    {
        // Unlike Mathf.Lerp, this does not clamp, so a t outside t0..t1 extrapolates: t = 15 over
        // 0..10, mapped onto 0..1, gives 1.5.
        return y0 + (y1 - y0) * ((t - t0) / (t1 - t0));
    }
    public static float Lerp(Utility.LERP_DATA[] data, float x)
    {
        if(data == null || data.Length <= 0)
        {
            Debug.LogError("No data to lerp!");
            return 0;
        }
        else
        {
            int index = -1;
            // Values before the first segment or after the last use the end segments, which clamp
            // through LERP_DATA.Lerp. Inside the range, the first segment containing x wins. With
            // segments 0..10 to 0..1 and 10..20 to 1..3, x = 15 returns 2.
            if(x < data[0].x1)
                index = 0;
            else if(x > data[data.Length-1].x2)
                index = data.Length-1;
            else
            {
                for(int ctr = 0 ; ctr < data.Length ; ctr++)
                {
                    if(x >= data[ctr].x1 && x <= data[ctr].x2)
                    {
                        index = ctr;
                        break;
                    }
                }
            }

            // index stays -1 only when x falls in a gap between segments; that case logs an error
            // and returns 0.
            if(index < 0 || index >= data.Length)
            {
                Debug.LogError("Bad lerp data.");
                return 0;
            }
            else
            {
                return data[index].Lerp(x);
            }
        }
    }

    /// <summary>
    /// Lerps between two vectors
    /// </summary>
    public static Vector3 LerpVector(float t, float t0, float t1, Vector3 d0, Vector3 d1)
    {
        Vector3 result = Vector3.zero;

        result.x = Utility.Lerp(t, t0, t1, d0.x, d1.x);
        result.y = Utility.Lerp(t, t0, t1, d0.y, d1.y);
        result.z = Utility.Lerp(t, t0, t1, d0.z, d1.z);
      
        return result;
    }

    /// <summary>
    /// Lerps between two Colors
    /// </summary>
    public static Color LerpColor(float t, float t0, float t1, Color c0, Color c1)
    {
        Color result = c0;

        result.r = Utility.Lerp(t, t0, t1, c0.r, c1.r);
        result.g = Utility.Lerp(t, t0, t1, c0.g, c1.g);
        result.b = Utility.Lerp(t, t0, t1, c0.b, c1.b);
        result.a = Utility.Lerp(t, t0, t1, c0.a, c1.a);

        return result;
    }

    public static Vector3 BlendVectors(float percent, Vector3 src0, Vector3 src1, Vector3 dest0, Vector3 dest1)
    {
        // At percent 0 the result is src0, and at 1 it is dest0. In between, it mixes a path
        // running from src0 to src1 with one running from dest1 to dest0.
        Vector3 path1 = LerpVector(percent, 0.0f, 1.0f, src0, src1);
        Vector3 path2 = LerpVector(percent, 0.0f, 1.0f, dest1, dest0);
        Vector3 result = (1.0f - percent)*path1 + percent*path2;
        return result;
    }
    #region Sorters
    /// <summary>
    /// A pairwise swap sort done in place. With ascending true, a larger y is swapped forward, so
    /// the list ends in decreasing y; false gives increasing y. It takes about n squared over 2
    /// comparisons.
    /// </summary>
    public static void SortByY(IList<Vector2> vectors, bool ascending)
    {
        for(int ctr = 0 ; ctr < vectors.Count ; ctr++)
        {
            for(int ctr2 = ctr + 1 ; ctr2 < vectors.Count ; ctr2++)
            {
                    if((vectors[ctr2].y > vectors[ctr].y && ascending) ||
                    (vectors[ctr2].y < vectors[ctr].y && !ascending))
                    {
                        Vector2 temp = vectors[ctr];
                        vectors[ctr] = vectors[ctr2];
                        vectors[ctr2] = temp;
                    }
            }
        }
    }
    /// <summary>
    /// Follows the same ordering rule as the Vector2 overload.
    /// </summary>
    public static void SortByY(IList<Vector3> vectors, bool ascending)
    {
        for(int ctr = 0 ; ctr < vectors.Count ; ctr++)
        {
            for(int ctr2 = ctr + 1 ; ctr2 < vectors.Count ; ctr2++)
            {
                    if((vectors[ctr2].y > vectors[ctr].y && ascending) ||
                    (vectors[ctr2].y < vectors[ctr].y && !ascending))
                    {
                        Vector3 temp = vectors[ctr];
                        vectors[ctr] = vectors[ctr2];
                        vectors[ctr2] = temp;
                    }
            }
        }
    }
    /// <summary>
    /// Follows the same rule on x: ascending true leaves the larger x first.
    /// </summary>
    public static void SortByX(IList<Vector3> vectors, bool ascending)
    {
        for(int ctr = 0 ; ctr < vectors.Count ; ctr++)
        {
            for(int ctr2 = ctr + 1 ; ctr2 < vectors.Count ; ctr2++)
            {
                    if((vectors[ctr2].x > vectors[ctr].x && ascending) ||
                    (vectors[ctr2].x < vectors[ctr].x && !ascending))
                    {
                        Vector3 temp = vectors[ctr];
                        vectors[ctr] = vectors[ctr2];
                        vectors[ctr2] = temp;
                    }
            }
        }
    }
    /// <summary>
    /// List.Sort with a comparer, where ascending true orders by increasing Position.y. List.Sort
    /// is not stable, so cards with equal y may swap places.
    /// </summary>
    public static void SortCardsByY(List<Card> cards, bool ascending)
    {
        if(ascending)
            cards.Sort( (Card cardA, Card cardB) => { return cardA.Position.y.CompareTo(cardB.Position.y); });
        else
            cards.Sort( (Card cardA, Card cardB) => { return cardB.Position.y.CompareTo(cardA.Position.y); });
    }
    public static void SortCardsByX(List<Card> cards, bool ascending)
    {
        if(ascending)
            cards.Sort( (Card cardA, Card cardB) => { return cardA.Position.x.CompareTo(cardB.Position.x); });
        else
            cards.Sort( (Card cardA, Card cardB) => { return cardB.Position.x.CompareTo(cardA.Position.x); });
    }
    #endregion
    
    /// <summary>
    /// Implementation of LINQ's 'Where' function
    /// Gets all elements in the list where the elements satisfy the comparison function 
    /// </summary>
    public static List<T> GetWhere<T>(List<T> list, Func<T, bool> comparer)
    {
        // Builds a new list, keeping the input's order and leaving the input unchanged.
        List<T> elementsInQuestion = new List<T>();
        for(int ctr = 0 ; ctr < list.Count ; ctr++)
        {
            if(comparer(list[ctr]))
            {
                elementsInQuestion.Add(list[ctr]);
            }
        }
        
        return elementsInQuestion;
    }
    
    /// <summary>
    /// Implementation of LINQ's 'Select' function
    /// Converts a list of elements of type 'T' to a list of elements of type 'W' using a convert function
    /// </summary>
    public static List<W> GetSelect<T, W>(List<T> list, Func<T, W> getter)
    {
        List<W> result = new List<W>();
        for(int ctr = 0 ; ctr < list.Count ; ctr++)
        {
            result.Add(getter(list[ctr]));
        }
        
        return result;
    }

    /// <summary>
    /// Generic swap function
    /// </summary>
    public static void Swap(System.Collections.IList list, int pos1, int pos2)
    {
        // The list is a non-generic IList, so value-type elements are boxed on the way through.
        var temp = list[pos1];
        list[pos1] = list[pos2];
        list[pos2] = temp;
    }
    
    public static float GetIOSVersionNumber()
    {
        float version = -1.0f;
        
        return version;
    }
    
    /// <summary>
    /// Builds a code from the user id: the digits of userId plus 42, reversed, followed by five
    /// letters from A to Z. The letters come from a System.Random seeded with userId, so the same
    /// id gives the same letters within one runtime. Example: id 58 becomes 100, reversed to "001",
    /// followed by the five letters.
    /// </summary>
    public static string GetRandomStringFromUserId(int userId)
    {
        const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        System.Random random = new System.Random(userId);
        
        int numChars = 5;
        string toReturn = new string(Enumerable.Repeat(chars, numChars)
                                                .Select(s => s[random.Next(s.Length)]).ToArray());
        
        userId = userId + 42;
        string reverse = userId.ToString();
        reverse = new string(reverse.Reverse().ToArray());
        
        toReturn = reverse + toReturn;
        return toReturn;
    }
    
    /// <summary>
    /// Keeps pre-made copies of a prefab in a free list and hands them out, moving each to a used
    /// list until Recycle returns it. ReleaseAll destroys the objects in both lists.
    /// </summary>
    public class GameObjectPool
    {
        private List<GameObject> free = new List<GameObject>();
        private List<GameObject> used = new List<GameObject>();
        private GameObject prefab;
        private bool isNGUIObj;
        private GameObject parent;

        public GameObjectPool(GameObject thePrefab, int count)
        {
            isNGUIObj = false;
            prefab = thePrefab;
            parent = null;
            for(int i=0; i<count; ++i)
            {
                AddStorage();
            }
        }

        public GameObjectPool(GameObject thePrefab, int count, GameObject NGUIParent)
        {
            isNGUIObj = true;
            prefab = thePrefab;
            parent = NGUIParent;
            for(int i=0; i<count; ++i)
            {
                AddStorage();
            }
        }

        private void AddStorage()
        {
            GameObject obj = null;
            // The NGUI path needs a non-null parent; otherwise the copy is instantiated without a
            // parent.
            if(isNGUIObj && parent != null)
            {
                obj = NGUITools.AddChild(parent, prefab);
            }
            else
            {
                obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
            }
            obj.SetActive(false);
            free.Add(obj);
        }

        public GameObject GetFree()
        {
            // Grows by one object when none is free, so GetFree always returns something.
            if(free.Count <= 0)
            {
                AddStorage();
            }

            var obj = free[0];
            free.RemoveAt(0);
            used.Add(obj);
            obj.SetActive(true);
            return obj;
        }

        public void Recycle(ref GameObject obj)
        {
            obj.SetActive(false);
            if(used.Contains(obj))
            {
                used.Remove(obj);
                // Inserted at the front, so the most recently recycled object is handed out next.
                free.Insert(0, obj);
            }
            else
            {
                Debug.LogError("Utility::GameObjectPool::Recycle - Trying to recycle an object into a pool it never belonged to.");
            }
            // Clears the caller's reference through ref, on the error path as well.
            obj = null;
        }

        public void ReleaseAll()
        {
            foreach(GameObject obj in used)
            {
                // Also destroys objects still in use, so anyone holding a pooled object must stop
                // using it.
                UnityEngine.Object.Destroy(obj);
            }
            foreach(GameObject obj in free)
            {
                UnityEngine.Object.Destroy(obj);
            }
            used.Clear();
            free.Clear();
        }
    }
}

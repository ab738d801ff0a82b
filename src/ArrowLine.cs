/*
 * Draws an aiming guide made of two stretched sprites. The first runs from the object to the point
 * where a circle cast along the aim angle first hits, and the second follows the reflected
 * direction to the next hit. The constructor loads the prefab named by a sheet row, and
 * InitGameObject then finds the two child sprites. ShowMySelf takes an angle in degrees, recasts,
 * and resizes both sprites on every call. Each bounce point is pushed off its surface by
 * GetOffsetVector2, so the next cast starts clear of it.
 */
using UnityEngine;

public class ArrowLine : BounceEntity {

    private ArrowlineRowData _rowData;

    /// <summary>
    /// Radius of the circle cast. It also sets how far bounce points are pushed off a surface and
    /// how much the second segment is shortened.
    /// </summary>
    private float circleRadius = 0.08f;

    private SpriteRenderer _lineSpriteRenderer;
    private SpriteRenderer _refractionRenderer;
    private LineRenderer _lineRenderer;

    /// <summary>
    /// The resizing code in ShowMySelf reads hitResult indices 0 and 1.
    /// </summary>
    private int maxTrack = 2;       //最大轨迹数

    private double _maxDistance;

    public ArrowLine(int key, GamingScene scene) : base(0, 0, scene)
    {
        //路径数据
        _rowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<ArrowlineSheetData>(string.Empty).GetRowData(key);
        // For a key with no row, no prefab is loaded.
        if (_rowData != null)
        {
            LoadGameObject(_rowData.resPath, false);
        }
        // Screen diagonal in pixels; for example, 1920x1080 gives sqrt(3686400 + 1166400) ≈
        // 2202.9.
        _maxDistance = System.Math.Sqrt(UnityEngine.Screen.width * UnityEngine.Screen.width + UnityEngine.Screen.height * UnityEngine.Screen.height);
    }

    protected override void InitGameObject()
    {
        base.InitGameObject();
        if (loadGameobject != null)
        {
            loadGameobject.transform.localEulerAngles = new Vector3(0, 0, 0);
            _lineRenderer = loadGameobject.GetComponent<LineRenderer>();

            // Children are matched by exact GameObject name. If several share a name, the last one
            // found wins.
            SpriteRenderer[] spriteReds = loadGameobject.GetComponentsInChildren<SpriteRenderer>();
            for(int i=0;i< spriteReds.Length;i++)
            {
                if(spriteReds[i].gameObject.name == "arrow_sprite")
                {
                    _lineSpriteRenderer = spriteReds[i];
                }
                if (spriteReds[i].gameObject.name == "refraction_sprite")
                {
                    _refractionRenderer = spriteReds[i];
                }
            }

            if (_lineSpriteRenderer != null)
            {
                // Sliced draw mode lets ShowMySelf stretch the sprite by setting size instead of
                // scaling the transform.
                _lineSpriteRenderer.drawMode = SpriteDrawMode.Sliced;
                _lineSpriteRenderer.transform.localPosition = Vector3.zero;
                _lineSpriteRenderer.transform.localRotation = Quaternion.identity;
            }
            else
            {
                Debug.Log(_rowData.key + " ArrowLine 缺少线的精灵");
            }

            if (_refractionRenderer != null)
            {
                _refractionRenderer.drawMode = SpriteDrawMode.Sliced;
                _refractionRenderer.transform.localPosition = Vector3.zero;
                _refractionRenderer.transform.localRotation = Quaternion.identity;
            }
            else
            {
                Debug.Log(_rowData.key + " ArrowLine 缺少反射线的精灵");
            }
        }
    }

    public override void DoDestroy()
    {
        // Leaves the object active with zero world rotation and drops the cached renderers before
        // the base teardown runs.
        transform.gameObject.SetActive(true);
        transform.eulerAngles = Vector3.zero;
        _rowData = null;
        _lineSpriteRenderer = null;
        _refractionRenderer = null;
        base.DoDestroy();
    }

    public void ShowMySelf(float angle, float height, float rate)
    {
        float angleRate = 1;

        // With angleRate at 1 the Lerp returns angle itself, so the body snaps to the aim.
        // Subtracting 90 turns the sprite's local up axis onto it; for example, angle 90 gives z
        // rotation 0.
        float endAngle = Mathf.Lerp(transform.eulerAngles.z, angle, angleRate);
        transform.eulerAngles = new Vector3(0, 0, endAngle - 90);


        if (_lineSpriteRenderer != null && _refractionRenderer != null)
        {
            Vector2 mouseDirection = Vector2.zero;
            // Unit aim vector from degrees: angle 0 points along +x, and 90 points along +y.
            mouseDirection.x = Mathf.Cos(angle * Mathf.Deg2Rad);
            mouseDirection.y = Mathf.Sin(angle * Mathf.Deg2Rad);
            //射线计算
            Vector2 rayPoint = new Vector2(this.transform.position.x, this.transform.position.y);
            Vector2 normalVector = Vector2.zero;

            Ray2D mray = new Ray2D(rayPoint, mouseDirection);
            int mIndex = 0;

            // Holds the offset bounce points. Any entry not reached by a hit keeps its default
            // value.
            Vector2[] hitResult = new Vector2[maxTrack];

            while (true)
            {
                if (mIndex == 0)//第一次检测
                {
                    Debug.DrawRay(mray.origin, mray.direction * 5f, Color.blue);
                    // Circle cast up to 100 units against layer mask 2816. It reports a hit as
                    // soon as the circle would touch a collider, not only when the centre line
                    // does.
                    RaycastHit2D hit = Physics2D.CircleCast(mray.origin, circleRadius, mray.direction, 100, 2816);
                    if (hit.collider != null)
                    {
                        // Reflect mirrors the incoming direction about the surface normal; for
                        // example, direction (1,-1) on a floor with normal (0,1) becomes (1,1).
                        normalVector = Vector2.Reflect(mray.direction, hit.normal);

                        // The next cast starts a radius plus 0.01 away along the normal, so the
                        // circle begins clear of the collider it just touched.
                        Vector2 mOffsetVector = GetOffsetVector2(hit.normal, circleRadius);

                        mray = new Ray2D(hit.point + mOffsetVector, normalVector);
                        Debug.DrawRay(hit.point, hit.normal * 3f, Color.yellow);
                        Debug.DrawRay(hit.point, normalVector * 5f, Color.green);
                        hitResult[mIndex] = hit.point + mOffsetVector;
                        mIndex = mIndex + 1;
                    }
                    else
                    {
                        break;
                    }
                }
                else //计算后的射线
                {
                    // Later casts start from the previous bounce point and follow the reflected
                    // direction.
                    RaycastHit2D hit = Physics2D.CircleCast(mray.origin, circleRadius, mray.direction, 100, 2816);
                    if (hit.collider != null)
                    {

                        normalVector = Vector2.Reflect(mray.direction, hit.normal);

                        Vector2 mOffsetVector = GetOffsetVector2(hit.normal, circleRadius);

                        mray = new Ray2D(hit.point + mOffsetVector, normalVector);

                        Debug.DrawRay(hit.point, hit.normal * 3f, Color.yellow);
                        Debug.DrawRay(hit.point, normalVector * 5f, Color.red);
                        hitResult[mIndex] = hit.point + mOffsetVector;
                        mIndex = mIndex + 1;
                    }
                    else
                    {
                        break;
                    }
                }

                // The loop stops once maxTrack points are stored; a miss breaks out earlier.
                if (mIndex >= maxTrack)
                {
                    break;
                }
            }
            
            // The first sprite sits at the object's origin, so its height becomes the distance to
            // the first bounce point while its width is kept.
            Vector2 vec = new Vector2(_lineSpriteRenderer.size.x, Vector2.Distance(hitResult[0], rayPoint));
            _lineSpriteRenderer.size = vec;
            // The reflected segment is shortened by circleRadius and is centred on the midpoint of
            // the two bounce points.
            vec = new Vector2(_lineSpriteRenderer.size.x, Vector2.Distance(hitResult[0],hitResult[1]) - circleRadius);
            _refractionRenderer.size = vec;

            _refractionRenderer.transform.position = new Vector2((hitResult[0].x + hitResult[1].x) / 2, 
                (hitResult[0].y + hitResult[1].y) / 2) ;

            Vector2 endVec = hitResult[1] - hitResult[0];
            // Atan of y/x only covers -90 to 90 degrees, so 180 is added when x is negative; for
            // example, endVec (-1,1) gives -45 + 180 = 135.
            float handlerAngle = Mathf.Atan(endVec.y / endVec.x) * Mathf.Rad2Deg;
            if(endVec.x < 0)
            {
                handlerAngle = handlerAngle + 180;
            }
            // Adding 90 lays the sprite's local y axis along the segment. For example, 135 gives
            // 225, which lies on the same line as 135 - 90 = 45. Because the sprite is centred on
            // the midpoint, either sign covers the segment.
            _refractionRenderer.transform.eulerAngles = new Vector3(0, 0, handlerAngle + 90);

        }
    
    }

    /// <summary>
    /// Returns a push of circle + 0.01 along x when the two directions are mirror images across the
    /// y axis (x negated, y equal). It returns a push along y when they are mirrored across the x
    /// axis, and zero otherwise. For example, old (1,1), in (-1,1) and circle 0.08 give (-0.09, 0).
    /// </summary>
    private Vector2 GetOffsetVector2(Vector2 oldDirection, Vector2 inDirection,float circle)
    {
        if (oldDirection.x * -1 == inDirection.x && oldDirection.y == inDirection.y)
        {
            if (inDirection.x > 0)
            {
                return new Vector2(0.01f + circle, 0);
            }
            return new Vector2(-0.01f - circle, 0);
        }

        if (oldDirection.y * -1 == inDirection.y && oldDirection.x == inDirection.x)
        {
            if (inDirection.y > 0)
            {
                return new Vector2(0,0.01f + circle);
            }
            return new Vector2(0, -0.01f - circle);
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Moves a point off a surface by circle along the normal plus 0.01 on each axis, with the sign
    /// of that normal component. A zero component counts as positive, so normal (0,1) with circle
    /// 0.08 gives (0.01, 0.09).
    /// </summary>
    private Vector2 GetOffsetVector2(Vector2 normal, float circle)
    {
        float xoffset = 0.01f;
        float yoffset = 0.01f;

        if (normal.x < 0)
            xoffset = xoffset * -1;
        if (normal.y < 0)
            yoffset = yoffset * -1;

        return new Vector2(normal.x*circle + xoffset, normal.y * circle + yoffset);
    }
}

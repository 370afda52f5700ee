/*
 * Drives touch interaction with a model. On press, a raycast picks a mode: a hit tagged
 * GameController makes drags move the `cube` object, and any other hit or a miss makes drags
 * rotate this object. Presses that begin over UI block both modes until release. Pinch scaling of
 * this object runs every frame whatever the mode. Reversal flips both the move and the rotation
 * direction.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class enlarge : MonoBehaviour
{
    /// <summary>
    /// Target of move mode; when it is null, move drags do nothing.
    /// </summary>
    public GameObject cube;

    private Vector3 mouseV3;
    private Vector3 screeenV;
    private Vector3 world;
    /// <summary>
    /// Multiplied by 0.02 per frame, so an axis value of 1 changes x by 4.4 degrees and y by 3
    /// degrees.
    /// </summary>
    private float xSpeed = 220.0f;
    private float ySpeed = 150.0f;

    /// <summary>
    /// Finger positions from the previous frame, used as the pinch baseline.
    /// </summary>
    private Touch oldTouch1;
    private Touch oldTouch2;
    /// <summary>
    /// Hidden from the Inspector, so only scripts change it.
    /// </summary>
    [HideInInspector]
    public bool Reversal = false;

   
    private Ray ray;
    private RaycastHit hit;
    private bool RotationOrMove;


    /// <summary>
    /// At most one of these is true; a press sets them and release clears both.
    /// </summary>
    private bool IsMove;//物体
    private bool IsRotation;//场景

    /// <summary>
    /// Accumulated yaw and pitch in degrees, kept across drags, so a new drag continues from the
    /// last angle until InitXY resets it.
    /// </summary>
    private float x;
    private float y;
    private bool isInputUI;

    void Update()
    {
        if (Input.GetMouseButtonDown(0)) 
        {
            if (Input.touchCount > 0)
            {
                //检测到UI物体后，禁用射线检测
                if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {             
                     // Blocks move and rotate until release; the return also skips scaling this
                     // frame.
                     isInputUI = true;
                    return;
                }  
            }           
            // Only hits within 100 units count; a miss falls through to rotation mode.
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);           
            if (Physics.Raycast(ray, out hit, 100.0f))
            {
                //点击UI组件，就不离开
                if (hit.transform.gameObject.layer == LayerMask.NameToLayer("UI"))
                {
                    // The mode flags stay false here, because the last release cleared them.
                    return;
                }

                if (hit.transform.gameObject.CompareTag("GameController"))
                {
                    IsMove = true;//查看物体内部
                    IsRotation = false;
                }
                else
                {
                    //查看外部
                    IsMove = false;
                    IsRotation = true;
                }
            }
            else {
                //查看外部 修改自己转动控制
                IsMove = false;
                IsRotation = true;
            }         
        }


        if (Input.GetMouseButtonUp(0))
        {
            // Resets all state so the next press chooses its mode afresh.
            isInputUI = false;
            IsMove = false;
            IsRotation = false;
        }
        if (!isInputUI)
        {
            if (IsMove)
            {
                Mobilitymodel();
            }
            else if (IsRotation)
            {
                RotationModle();
            }
        }
        //各种模式都可缩放
        SacleModel();
    }
    #region 模型缩放  

    /// <summary>
    /// Pinch scaling. Each frame the change in finger distance is divided by 500 and added to every
    /// axis. For example, fingers moving from 300 to 400 px apart add 0.2 to each axis. A result
    /// below 0.8 on any axis is rejected, and there is no upper limit.
    /// </summary>
    public void SacleModel()
    {


        if(Input.touchCount > 1)
        { 
            //获取第一根手指头
           Touch touch_1 = Input.GetTouch(0);
         //获取第二根手指头
           Touch touch_2 = Input.GetTouch(1);
         //当第二根手指开始触屏的时候 记录2根手指的位置
            if(touch_2.phase == TouchPhase.Began)//感应触摸开始实记录位置
      {
          //记录手指触碰的位置
          oldTouch2 = touch_2;
                oldTouch1 = touch_1;
                // On the first frame the baseline equals the current touch, so nothing is scaled
                // yet.
                return;
      }

         //原来两根手指的距离
         float oldlength = Vector2.Distance(oldTouch1.position, oldTouch2.position);
         //当前两根手指的距离
         float newlength = Vector2.Distance(touch_1.position, touch_2.position);
         //两根手指距离差值
        float offset = newlength - oldlength;
      //根据两手指距离的变化计算缩放量
      float scaleDelta = offset / 500f;

            //记录原始的缩放
            Vector3 scaleOld = transform.localScale;

       //缩放的目标值
        Vector3 scale = new Vector3(scaleOld.x + scaleDelta, scaleOld.y + scaleDelta, scaleOld.z + scaleDelta);

         //缩放的最小值为0.8
            if (scale.x >= 0.8f && scale.y >= 0.8f && scale.z >= 0.8f)
            { 
                transform.localScale = scale;
            }
        
      
      //记录手指的位置
            oldTouch1 = touch_1;  
      // The baseline is updated even when the scale was rejected, so each frame measures only that
      // frame's change.
      oldTouch2 = touch_2; 
        }  
    }
    #endregion

    #region 移动模型
    public void Mobilitymodel()
    {
        // A move needs exactly one finger, so a pinch never moves the cube.
        if (Input.touchCount == 1&&cube!=null)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                //移动
                if (Reversal == false)
                {
                    // For example, 10 px of finger motion at 0.02 s per frame moves the cube by
                    // 0.008 local units.
                    cube.transform.localPosition += new Vector3(Input.GetTouch(0).deltaPosition.x, Input.GetTouch(0).deltaPosition.y, 0) * Time.deltaTime * 0.04f;
                }
                else
                {
                    cube.transform.localPosition -= new Vector3(Input.GetTouch(0).deltaPosition.x, Input.GetTouch(0).deltaPosition.y, 0) * Time.deltaTime * 0.04f;
                }
            }
        }

    }
    #endregion

    #region 旋转模型



    private void RotationModle()
    {

        // This is gated on a single moving touch, but the amount is read from the Mouse X and
        // Mouse Y axes.
        if (Input.touchCount == 1 )
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                //反转时旋转方向反过来
                if (Reversal == false)
                {
                    //获取鼠标滑动值增加到x上
                    x -= Input.GetAxis("Mouse X") * xSpeed * 0.02f;
                    y += Input.GetAxis("Mouse Y") * ySpeed * 0.02f;

                    //四元数传入Euler 欧拉角
                    Quaternion rotation = Quaternion.Euler(y, x, 0);
                    // The rotation is set absolutely from the accumulated angles rather than added
                    // to the current one.
                    this.transform.localRotation = rotation;
                }
                else
                {
                    //获取鼠标滑动值增加到x上
                    x -= Input.GetAxis("Mouse X") * xSpeed * 0.02f;
                    y += Input.GetAxis("Mouse Y") * ySpeed * 0.02f;

                    //四元数传入Euler 欧拉角
                    Quaternion rotation = Quaternion.Euler(-y, -x, 180);
                    // Negated angles plus a 180-degree roll give the mirrored view.
                    this.transform.localRotation = rotation;
                }
               
            }
        }   
    }
    #endregion
    /// <summary>
    /// Only clears the angles; the transform keeps its rotation until the next rotate drag applies
    /// them from zero.
    /// </summary>
    public void InitXY()
    {
        x=0;
        y = 0;
    }
}

/*
 * While the left mouse button is held, erases a 20 by 20 block of the Image's sprite texture under
 * the cursor. Start caches the screen positions of two corner markers. CaculateVector maps the
 * mouse linearly between them to texel coordinates. These positions are cached only once, so
 * moving the image or camera later shifts the mapping.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestDrow : MonoBehaviour {

    public Color color22 = new Color(0,0,0,0);
    /// <summary>
    /// 纹理对象左下角的坐标值
    /// </summary>
    public Transform textureOrigin;
    /// <summary>
    /// 纹理对象右上角的坐标值
    /// </summary>
    public Transform textureUPEnd;
    /// <summary>
    /// 点击的纹理本身
    /// </summary>
    private Texture2D clickTexture2D;
    /// <summary>
    /// 鼠标点击位置的RGB值
    /// </summary>
    private Color testColor;
    /// <summary>
    /// 鼠标点击位置在纹理上的相对位置
    /// </summary>
    private Vector2 colorPos;
    /// <summary>
    /// 纹理对象左下角在屏幕上的位置坐标
    /// </summary>
    private Vector3 textureOriginScreenPosition;
    /// <summary>
    /// 纹理对象右上角在屏幕上的位置坐标
    /// </summary>
    private Vector3 textureEndUPScreenPosition;



	// Use this for initialization
	void Start ()
    {
        ////获得指示纹理对象左下角的坐标对应的屏幕上的坐标
        textureOriginScreenPosition = Camera.main.WorldToScreenPoint(textureOrigin.position);
        ////获得指示纹理对象右上角的坐标对应的屏幕上的坐标
        textureEndUPScreenPosition = Camera.main.WorldToScreenPoint(textureUPEnd.position);
        //获取UIImage组件中的纹理2D
        clickTexture2D = GetComponent<Image>().sprite.texture;
        // Alpha is forced to 0 whatever the inspector colour says, so painted pixels are fully
        // transparent.
        color22.a = 0;

    }
	
	// Update is called once per frame
	void Update () {
        // This runs every frame while the button is held, and each call uploads the whole texture
        // again with Apply.
        if (Input.GetMouseButton(0))
        {
            HitColorChooseImage();
        }
    }
    private void HitColorChooseImage()
    {

        CaculateVector();

        Color[] pixels = clickTexture2D.GetPixels();
        ////获取当前在的纹理的RGB值
        ////点击区域的RGB值
        testColor = clickTexture2D.GetPixel((int)colorPos.x, (int)colorPos.y);

        // The block starts 5 texels left of and below the point, clamped at 0, and spans 20 texels
        // each way. Example: a hit at (3, 40) clears x 0 to 19 and y 35 to 54.
        int newPixelPosx = (int)colorPos.x - 5;
        newPixelPosx = newPixelPosx > 0 ? newPixelPosx : 0;
        int newPixelPosy = (int)colorPos.y - 5;
        newPixelPosy = newPixelPosy > 0 ? newPixelPosy : 0;
        for (int i = newPixelPosx; i < newPixelPosx + 20; i++)
        {
            for (int j = newPixelPosy; j < newPixelPosy + 20; j++)
            {
                clickTexture2D.SetPixel(i, j, color22);
            }

        }


        ////Apply方法彻底把设置保存到纹理对象中
        clickTexture2D.Apply();

        ////打印出鼠标点击的位置的像素坐标值
        Debug.Log("colorPos" + colorPos);
    }

    private void CaculateVector()
    {
        ////根据物体的屏幕坐标等位置点来计算colorPos，colorpos的值在0-纹理对象图片宽高之间
        ////鼠标当前的屏幕坐标位置与（纹理对象左下角与右上角的屏幕坐标位置）之间的对比来获得鼠标位置在图片texture上的位置
        colorPos.x = (Input.mousePosition.x - textureOriginScreenPosition.x) / (textureEndUPScreenPosition.x - textureOriginScreenPosition.x) * clickTexture2D.width;
        // Example: a cursor halfway between the corner markers on a texture 256 high gives y =
        // 128. GetPixel and SetPixel need the texture imported as readable.
        colorPos.y = (Input.mousePosition.y - textureOriginScreenPosition.y) / (textureEndUPScreenPosition.y - textureOriginScreenPosition.y) * clickTexture2D.height;
    }
}

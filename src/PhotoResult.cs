/*
 * Fills one result preview with a photo texture, its name and a score line made of
 * scoreDescription, the score and "/100"; the photography handler calls it once per shown photo.
 */
using UnityEngine;
using UnityEngine.UI;

// Simple component for displaying a photo result
public class PhotoResult : MonoBehaviour
{
    public RawImage previewImage;
    public Text imageNameText;
    public Text scoreText;
    public string scoreDescription;

    public void InitializePhotoResult(Texture2D texture, string imageName, int score)
    {
        previewImage.texture = texture;
        scoreText.text = scoreDescription + score + "/100";
        imageNameText.text = imageName;
    }
}

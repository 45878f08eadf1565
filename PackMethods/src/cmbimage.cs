/*
 * Describes one image by its pixel format, content kind, width, height, name and raw byte buffer,
 * and keeps such images in a list that is read by position.
 */
using System;
using System.Collections.Generic;

namespace PackMethods
{
    public class cmbImage
    {
        public CmbImageType imageType;
        public CmbImageContent imageContent;
        public int imageWidth;
        public int imageHeight;
        public string imageName;
        public int byteCount;
        public byte[] bytes;

        public cmbImage()
        {
            imageType = CmbImageType.cmbImgPbgra32;
            imageContent = CmbImageContent.cmbImg2DComposite;
            imageWidth = 0;
            imageHeight = 0;
            imageName = "";
            byteCount = 0;
            bytes = null;
        }

    }

    public class cmbImageList
    {
        private List<cmbImage> _imageList;

        public cmbImage getImageByIndex(int index)
        {
            // Negative indexes and indexes at or past Count return null instead of throwing, so
            // callers must check the result.
            if (index >= 0 && index < _imageList.Count )
            {
                return _imageList[index];
            }
            else
            {
                return null;
            }
        }

    }
}

// Stands in for QRCodeDecodeController of the "QR Code Scanner/Generator" Unity asset, on ZXing.Net. There is no camera: it reads the image it is handed.
using System;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

public class QRCodeDecodeController : MonoBehaviour
{
	public event Action<string> onQRScanFinished;

	public void Scan(Texture2D image)
	{
		int w = image.width, h = image.height;
		byte[] gray = new byte[w * h];
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++)
			{
				Color c = image.GetPixel(x, h - 1 - y);
				gray[y * w + x] = (byte)(255f * (0.299f * c.r + 0.587f * c.g + 0.114f * c.b));
			}
		Result result = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(gray, w, h, RGBLuminanceSource.BitmapFormat.Gray8))));
		if (result != null && onQRScanFinished != null) onQRScanFinished(result.Text);
	}
}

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

	// The example's camera: a plain PBM file ("P1", width, height, then 1 for each black pixel, rows from the top).
	public void ScanFile(string path)
	{
		string[] v = System.IO.File.ReadAllText(path).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		int w = int.Parse(v[1]), h = int.Parse(v[2]);
		string bits = string.Join("", v, 3, v.Length - 3);
		Texture2D image = new Texture2D(w, h);
		for (int i = 0; i < w * h; i++) image.SetPixel(i % w, h - 1 - i / w, bits[i] == '1' ? new Color(0f, 0f, 0f) : Color.white);
		Scan(image);
	}
}

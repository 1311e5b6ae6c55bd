// Stands in for QRCodeEncodeController of the "QR Code Scanner/Generator" Unity asset, on ZXing.Net: it draws the code's pixels into a Texture2D.
using System;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

public class QRCodeEncodeController : MonoBehaviour
{
	public int e_QRCodeWidth = 256;
	public int e_QRCodeHeight = 256;

	public event Action<Texture2D> onQREncodeFinished;

	public int Encode(string valueStr)
	{
		BitMatrix matrix = new QRCodeWriter().encode(valueStr, BarcodeFormat.QR_CODE, e_QRCodeWidth, e_QRCodeHeight);
		Texture2D tex = new Texture2D(matrix.Width, matrix.Height);
		Color black = new Color(0f, 0f, 0f);
		for (int y = 0; y < matrix.Height; y++)
			for (int x = 0; x < matrix.Width; x++)
				tex.SetPixel(x, matrix.Height - 1 - y, matrix[x, y] ? black : Color.white);	// textures count rows from the bottom
		if (onQREncodeFinished != null) onQREncodeFinished(tex);
		return 0;
	}
}

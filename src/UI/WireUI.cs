/*
 * Draws a wire as two Vectrosity lines, a grey line over a light grey shadow, with a blob object
 * at each end. SetLine copies the points into LineBuffer, creates both lines on first use,
 * reparents them, draws them and then places the end blobs obtained from the app's WireManager.
 * Clear destroys the line and blob game objects so the next SetLine builds new ones.
 */
using Managers;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

namespace UI
{
    public class WireUI
    {
        public WireUI() { }
        /// <summary>
        /// Both lines are constructed from this one list, and SetLine refills it in place before
        /// drawing them.
        /// </summary>
        public List<Vector2> LineBuffer = new List<Vector2>();

        public VectorLine VectorLine { get; set; }
        public VectorLine VectorLineShadow { get; set; }
        public RectTransform StartBlob { get; set; }
        public RectTransform EndBlob { get; set; }


        public void ResetLinkPointTransforms(RectTransform originLinkPoint, RectTransform targetLinkPoint)
        {
        }

        public void Clear()
        {
            ClearLine();
            ClearBlob();
        }

        public void ClearLine()
        {
            if (VectorLine != null)
            {
                UnityEngine.Object.Destroy(VectorLine.rectTransform.gameObject);
                UnityEngine.Object.Destroy(VectorLineShadow.rectTransform.gameObject);
                VectorLine = null;
                VectorLineShadow = null;
            }
        }

        public void ClearBlob()
        {
            // SetBlobPositions creates StartBlob and EndBlob together, so a non-null StartBlob
            // stands for both.
            if (StartBlob != null)
            {
                UnityEngine.Object.Destroy(StartBlob.gameObject);
                UnityEngine.Object.Destroy(EndBlob.gameObject);
                StartBlob = null;
                EndBlob = null;
            }
        }

        public void CreateLines()
        {
            // Each line is created only when it is missing, so repeated SetLine calls reuse the
            // existing lines and change only the shared buffer.
            if (VectorLineShadow == null)
            {
                VectorLineShadow = new VectorLine("LineShadow", LineBuffer, null, 2.0f, LineType.Continuous, Joins.Weld);
                VectorLineShadow.color = Consts.LightGrayColor;
            }

            if (VectorLine == null)
            {
                VectorLine = new VectorLine("Line", LineBuffer, null, 2.0f, LineType.Continuous, Joins.Weld);  
                VectorLine.color = Consts.WireGrey;
            }
        }

        /// <summary>
        /// The main function used to set the initial connection from the chip pin.
        /// lineArray contains the points of the wire from its start to its end position.
        /// </summary>
        public void SetLine(Transform wireParent, List<Vector2> lineArray)
        {
            LineBuffer.Clear();
            LineBuffer.AddRange(lineArray);
            CreateLines();

            if (wireParent != VectorLineShadow.rectTransform.parent)
            {
                VectorLineShadow.rectTransform.SetParent(wireParent);
                VectorLine.rectTransform.SetParent(wireParent);
            }

            // The shadow is offset to (-2, -2) from the main line at the origin, so it shows below
            // and to the left of it.
            VectorLineShadow.rectTransform.position = new Vector3(-2, -2, 1);
            VectorLine.rectTransform.position = new Vector3(0f, 0f, 1f);

            DrawLines();
            // The blobs are inset 2 units along x from the first and last points: a wire from (10,
            // 5) to (50, 5) gets blobs at (12, 5) and (48, 5).
            SetBlobPositions(wireParent, lineArray[0] + new Vector2(2, 0), lineArray[lineArray.Count-1] - new Vector2(2, 0));
        }

        private void DrawLines()
        {
            VectorLine.Draw();
            VectorLineShadow.Draw();
        }

        private void SetBlobPositions(Transform wireParent, Vector2 startPos, Vector2 endPos)
        {
            if (StartBlob == null)
            {
                // The blobs come from the WireManager only on first placement and are afterwards
                // just reparented and moved.
                StartBlob = AppManager.Instance.WireManager.InstantiateStartBlob();
                EndBlob = AppManager.Instance.WireManager.InstantiateEndBlob();
            }

            StartBlob.SetParent(wireParent);
            StartBlob.position = startPos;
            EndBlob.SetParent(wireParent);
            EndBlob.position = endPos;
        }
    }
}

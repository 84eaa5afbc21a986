/*
 * Records the document's stored animation as a numbered image sequence plus an HTML page that
 * plays it back. RunCommand checks that the stored frame count matches the stored camera and
 * target point arrays, lets the user pick the output folder and options, then hands off to
 * RenderAnimation. For path and fly-through captures, RenderAnimation first rebuilds the per-frame
 * points from the path curves. For each frame it then either moves the named viewport's camera or,
 * for sun studies, replaces a directional light, and calls RecordFrame to write one image and
 * append its name to the shared Images list. WriteHtml turns that Images list and the Dates list
 * into the player page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;
using Rhino.UI;

namespace Commands.Commands.Developer
{
  [System.Runtime.InteropServices.Guid("0599BFD6-0FBE-4F49-A8D7-7F78AE87BED6")]
  [CommandStyle(Style.ScriptRunner)]
  public class RecordAnimation : Rhino.Commands.Command
  {
    public override string EnglishName => "RecordAnimation";

    public override string LocalName => LOC.COMMANDNAME("RecordAnimation");

    /// <summary>
    /// Appends frameCount evenly spaced samples of the curve's full parameter domain to points.
    /// Open curves include both ends: with 4 frames the step is a third of the domain and samples
    /// fall at 0, 1/3, 2/3 and 1. For closed curves or fly mode the step becomes a quarter and
    /// sampling starts at index 1, giving 1/4, 2/4, 3/4 and 1, so a closed loop's seam is not
    /// sampled twice. Invalid points are dropped, so fewer than frameCount points can result.
    /// </summary>
    private void GetPathPoints(Curve path, int frameCount, List<Point3d> points, bool fly, bool isCamera)
    {
      if (path == null)
      {
        return;
      }

      if (frameCount < 1)
      {
        return;
      }

      if (frameCount == 1)
      {
        points.Add(path.PointAtStart);
        return;
      }

      var startingValue = 0;
      var numOfIterations = frameCount;
      if (fly || path.IsClosed)
      {
        numOfIterations += 1;
        startingValue = 1;
      }
      var domain = path.Domain;
      double dT = Math.Abs(domain.Max - domain.Min);
      double deltaT = dT / ((double)numOfIterations - 1.0);
      // The quarter step is kept, so the camera samples 0, 1/4, 2/4 and 3/4, one step behind a
      // target sampling 1/4 through 1. Each fly-through frame therefore looks toward the next
      // camera position.
      if (fly && isCamera ) // turn off first and last frame when flying the camera
      {
        numOfIterations -= 1;
        startingValue = 0;
      }
      for (var i = startingValue; i < numOfIterations; i++)
      {
        var point = path.PointAt(domain.Min + (i * deltaT));
        if (point.IsValid)
        {
          points.Add(point);
        }
      }
    }

    /// <summary>
    /// Fills points from the curve behind pathRef and reports whether the list ended up non-empty.
    /// A reference that does not resolve to a curve leaves the list untouched. Callers pass fresh
    /// lists, so true means at least one sample was produced.
    /// </summary>
    private bool HandlePath(AnimationProperties animationProperties, ObjRef pathRef, List<Point3d> points, bool fly, bool isCamera)
    {
      var curve = pathRef.Curve();
      if (curve != null)
      {
        if (animationProperties.FrameCount == 1) // For now we just assume single frame and just grab the start point.
        {
          points.Add(curve.PointAtStart);
        }
        else
        {
          GetPathPoints(curve, animationProperties.FrameCount, points, fly, isCamera);
        }
      }

      return points.Count > 0;
    }

    /// <summary>
    /// Rebuilds CameraPoints and TargetPoints from the stored path curves for the two path-driven
    /// capture types; other capture types keep their stored points. In path mode a curve that
    /// yields no points leaves the previous array in place, so only the fly-through case can return
    /// false.
    /// </summary>
    private bool RecalculateAnimation(RhinoDoc doc, AnimationProperties animationProperties)
    {
      switch (animationProperties.CaptureType)
      {
        // Path mode gives the camera and the target each their own curve, sampled without fly
        // mode.
        case AnimationProperties.CaptureTypes.path:
          {
            var cameraDeltas = new List<Point3d>();
            var targetDeltas = new List<Point3d>();
            var cameraRef = new ObjRef(doc, animationProperties.CameraPathId);
            if (HandlePath(animationProperties, cameraRef, cameraDeltas, false, true))
            {
              animationProperties.CameraPoints = cameraDeltas.ToArray();
            }

            var targetRef = new ObjRef(doc, animationProperties.TargetPathId);
            if (HandlePath(animationProperties, targetRef, targetDeltas, false, false))
            {
              animationProperties.TargetPoints = targetDeltas.ToArray();
            }

          }
          break;

        // Fly-through samples the one camera curve twice, once in camera mode and once in target
        // mode, so the target runs one step ahead along the same curve.
        case AnimationProperties.CaptureTypes.flythrough:
          {
            var cameraDeltas = new List<Point3d>();
            var targetDeltas = new List<Point3d>();
            var cameraRef = new ObjRef(doc, animationProperties.CameraPathId);
            if (animationProperties.FrameCount == 1) // For now we just assume single frame and just grab the start point.
            {
              // A single fly-through frame looks from the curve's start toward its end.
              var curve = cameraRef.Curve();
              if (curve != null)
              {
                cameraDeltas.Add(curve.PointAtStart);
                targetDeltas.Add(curve.PointAtEnd);
                animationProperties.CameraPoints = cameraDeltas.ToArray();
                animationProperties.TargetPoints = targetDeltas.ToArray();
              }
            }
            else if (HandlePath(animationProperties, cameraRef, cameraDeltas, true, true) &&
                     HandlePath(animationProperties, cameraRef, targetDeltas, true, false))
            {
              animationProperties.CameraPoints = cameraDeltas.ToArray();
              animationProperties.TargetPoints = targetDeltas.ToArray();
            }
            else
            {
              return false;
            }
          }
          break;
      }
      return true;
    }

    /// <summary>
    /// Writes one frame into FolderName and, on success, appends its bare file name to Images for
    /// the HTML player. A name is built from the animation name, the frame number padded to five
    /// digits and the extension: "walk", frame 7 and "png" give "walk_00007.png". Returns false
    /// when no folder is set, the render command fails or no view is given, which stops the
    /// recording loop.
    /// </summary>
    private bool RecordFrame(RhinoDoc doc, AnimationProperties animationProperties, RhinoView view, int currentFrame, int numberOfPassesForRealtimeMode)
    {
      var imageName = string.Format("{0}_{1:00000}.{2}", animationProperties.AnimationName, currentFrame,
        animationProperties.FileExtension);
      var fullImagePath = Path.Combine(animationProperties.FolderName, imageName);
      if (string.IsNullOrWhiteSpace(animationProperties.FolderName) || string.IsNullOrWhiteSpace(fullImagePath))
      {
        return false;
      }

      // Render modes run Rhino's render command, save the render window under the frame path and
      // close it before the next frame. A transparent background forces a PNG extension on both
      // the path and the recorded name.
      if (animationProperties.RenderFull || animationProperties.RenderPreview)
      {
        var isValidRender = RhinoApp.RunScript(doc.RuntimeSerialNumber, (animationProperties.RenderFull ? "_Render" : "_RenderPreview"), false);
        if (isValidRender)
        {
          if (doc.RenderSettings.TransparentBackground)
          {
            fullImagePath = Path.ChangeExtension(fullImagePath, "png");
            imageName = Path.ChangeExtension(imageName, "png");
          }
          string script = "_-SaveRenderWindowAs \"" + fullImagePath + "\"";
          RhinoApp.RunScript(doc.RuntimeSerialNumber, script, false);
          RhinoApp.RunScript(doc.RuntimeSerialNumber, "_CloseRenderWindow", false);
          animationProperties.Images = animationProperties.Images.Append(imageName).ToArray();
          return true;
        }

        return false;
      }

      if (view != null)
      {
        // Otherwise the viewport itself is captured at its current pixel size, without grid or
        // axes and on an opaque background, using the requested number of realtime passes.
        var viewCapture = new ViewCapture
        {
          Width = view.ActiveViewport.Size.Width,
          Height = view.ActiveViewport.Size.Height,
          ScaleScreenItems = false,
          DrawAxes = false,
          DrawGrid = false,
          DrawGridAxes = false,
          TransparentBackground = false,
          RealtimeRenderPasses = numberOfPassesForRealtimeMode
        };
        bool wasRunningRealtime = false;

        // A running realtime display mode is paused for the capture and resumed afterwards, but
        // only if this method was the one that paused it.
        var realtimeMode = view.RealtimeDisplayMode;
        if (realtimeMode != null)
        {
          if (!realtimeMode.Paused)
          {
            wasRunningRealtime = true;
            realtimeMode.Paused = true;
          }
        }

        UnsafeNativeMethods.RHC_RegisterAutosaveForTiledCapture(true);
        var cur_image = viewCapture.CaptureToBitmap(view);

        System.Drawing.Imaging.ImageFormat image_format = System.Drawing.Imaging.ImageFormat.Png;
        // RenderAnimation has already lowercased the extension and stripped its dots. Anything
        // other than jpg, bmp or tiff, such as "jpeg" or "tif", is encoded as PNG while the file
        // name keeps the given extension.
        switch (animationProperties.FileExtension)
        {
          case "jpg":
            image_format = System.Drawing.Imaging.ImageFormat.Jpeg;
            break;

          case "bmp":
            image_format = System.Drawing.Imaging.ImageFormat.Bmp;
            break;

          case "tiff":
            image_format = System.Drawing.Imaging.ImageFormat.Tiff;
            break;

          default:
            image_format = System.Drawing.Imaging.ImageFormat.Png;
            break;
        }

        cur_image.Save(fullImagePath, image_format);
        UnsafeNativeMethods.RHC_RegisterAutosaveForTiledCapture(false);
        animationProperties.Images = animationProperties.Images.Append(imageName).ToArray();

        if (wasRunningRealtime)
        {
          var vv = view.RealtimeDisplayMode;
          if (vv != null)
          {
            vv.Paused = false;
          }
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Keeps one animation light in the document: the light recorded in LightIndex is deleted
    /// before the new one is added. The new index is stored so the next frame or the final cleanup
    /// can remove it, and an index below zero means no light is held.
    /// </summary>
    private void ReplaceLight(RhinoDoc doc, AnimationProperties animationProperties, Light light)
    {
      var idx = animationProperties.LightIndex;
      if (idx >= 0)
      {
        doc.Lights.Delete(idx, true);
      }

      idx = doc.Lights.Add(light);
      animationProperties.LightIndex = idx;
    }

    /// <summary>
    /// Hides the curve only if it exists and is visible, and returns true only then.
    /// RenderAnimation therefore re-shows just the curves it hid itself, and a curve that was
    /// already hidden stays hidden.
    /// </summary>
    private bool HidePathCurve(RhinoDoc doc, Guid curveGuid)
    {
      var pathRef = new ObjRef(doc, curveGuid);
      if (pathRef.Object() != null && pathRef.Object().IsHidden == false)
      {
        doc.Objects.Hide(pathRef, true);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Shows the curve again if its id still resolves to an object.
    /// </summary>
    private void ShowPathCurve(RhinoDoc doc, Guid curveGuid)
    {
      var pathRef = new ObjRef(doc, curveGuid);
      if (pathRef.Object() != null)
      {
        doc.Objects.Show(pathRef, true);
      }
    }

    /// <summary>
    /// Drives the named viewport through every frame and records each one. Path and fly-through
    /// captures need their curve ids set, get fresh points first and have their curves hidden so
    /// they stay out of the images. CameraPoints and TargetPoints must hold at least FrameCount
    /// entries. After the loop, even when a frame fails, the orbit light is removed, the sun
    /// restored and hidden curves shown again before returning.
    /// </summary>
    private Result RenderAnimation(RhinoDoc doc, AnimationProperties animationProperties, int numberOfPassesForRealtimeDisplay)
    {
      var viewportName = animationProperties.ViewportName.Trim();
      if (string.IsNullOrWhiteSpace(viewportName))
      {
        return Result.Failure;
      }

      var activeView = doc.Views.Find(viewportName, false);
      if (activeView == null)
      {
        return Result.Failure;
      }

      var isRunning = true;
      var didHideCameraCurve = false;
      var didHideTargetCurve = false;
      if (animationProperties.CaptureType == AnimationProperties.CaptureTypes.path)
      {
        if (!animationProperties.CameraPathId.Equals(Guid.Empty) && !animationProperties.TargetPathId.Equals(Guid.Empty))
        {
          RecalculateAnimation(doc, animationProperties);
          didHideCameraCurve |= HidePathCurve(doc, animationProperties.CameraPathId);
          didHideTargetCurve |= HidePathCurve(doc, animationProperties.TargetPathId);
        }
        else
        {
          return Result.Failure;
        }
      }
      else if (animationProperties.CaptureType == AnimationProperties.CaptureTypes.flythrough)
      {
        if (!animationProperties.CameraPathId.Equals(Guid.Empty))
        {
          RecalculateAnimation(doc, animationProperties);
          didHideCameraCurve |= HidePathCurve(doc, animationProperties.CameraPathId);
        }
        else
        {
          return Result.Failure;
        }
      }

      // Normalizes the extension used for file names and for the format choice, so ".JPG" becomes
      // "jpg".
      animationProperties.FileExtension = animationProperties.FileExtension.Replace(".", "");
      animationProperties.FileExtension = animationProperties.FileExtension.ToLowerInvariant();

      // Sun studies move a light rather than the camera, so the document sun is switched off while
      // the stored points drive a directional light. sunEnabled remembers the sun's state so it
      // can be restored afterwards.
      var isOrbit = animationProperties.CaptureType == AnimationProperties.CaptureTypes.day_sun_study |
                    animationProperties.CaptureType == AnimationProperties.CaptureTypes.seasonal_sun_study;
      var sunEnabled = doc.Lights.Sun.Enabled;
      if (isOrbit)
      {
        if (sunEnabled)
        {
          doc.Lights.Sun.BeginChange(RenderContent.ChangeContexts.Program);
          doc.Lights.Sun.Enabled = false;
          doc.Lights.Sun.EndChange();
        }
      }

      // The display mode is applied and the view redrawn, and RhinoApp.Wait lets Rhino process the
      // redraw before the first frame is taken.
      activeView.ActiveViewport.DisplayMode = DisplayModeDescription.GetDisplayMode(animationProperties.DisplayMode);
      activeView.Redraw();
      RhinoApp.Wait();
      // Images is cleared so the player lists only the frames from this run.
      animationProperties.Images = new string[0];
      for (var i = 0; i < animationProperties.FrameCount; i++)
      {
        animationProperties.CurrentFrame = i;
        var cameraDelta = animationProperties.CameraPoints[i];
        var targetDelta = animationProperties.TargetPoints[i];
        if (isOrbit)
        {
          // For a sun study the camera stays put and the light shines from the frame's camera
          // point toward its target point.
          var orbitLight = new Light
          {
            LightStyle = LightStyle.WorldDirectional,
            Location = cameraDelta,
            Direction = (targetDelta - cameraDelta),
            ShadowIntensity = 1.0
          };
          ReplaceLight(doc, animationProperties, orbitLight);
        }
        else
        {
          // Location, direction and target all come from the same pair of points, so the camera
          // looks from cameraDelta straight at targetDelta.
          activeView.ActiveViewport.SetCameraLocation(cameraDelta, false);
          activeView.ActiveViewport.SetCameraDirection(targetDelta - cameraDelta, false);
          activeView.ActiveViewport.SetCameraTarget(targetDelta, false);
        }
        activeView.Redraw();
        RhinoApp.Wait();

        // The first frame that fails ends the loop and makes the result Failure, but the cleanup
        // below still runs.
        if (!RecordFrame(doc, animationProperties, activeView, i, numberOfPassesForRealtimeDisplay))
        {
          isRunning = false;
          break;
        }
      }

      if (isOrbit && animationProperties.LightIndex >= 0)
      {
        doc.Lights.Delete(animationProperties.LightIndex, true);
        animationProperties.LightIndex = -1;
      }

      // The sun is re-enabled whenever it was on at the start. Non-orbit captures never switched
      // it off, so for them this only sets it on again.
      if (sunEnabled)
      {
        doc.Lights.Sun.BeginChange(RenderContent.ChangeContexts.Program);
        doc.Lights.Sun.Enabled = true;
        doc.Lights.Sun.EndChange();
      }

      if (didHideCameraCurve)
      {
        ShowPathCurve(doc, animationProperties.CameraPathId);
      }

      if (didHideTargetCurve)
      {
        ShowPathCurve(doc, animationProperties.TargetPathId);
      }

      doc.Views.Redraw();

      return isRunning ? Result.Success : Result.Failure;
    }

    /// <summary>
    /// Builds a self-contained HTML player as one string and writes it to HtmlFullPath. Image
    /// sources are the bare file names collected in Images, so they resolve relative to the page's
    /// own location. The embedded script advances one frame every 75 ms and stops at the end unless
    /// Loop is checked. Each frame is captioned with its number or, for sun studies, with the
    /// matching entry of Dates. Returns true once written, and file errors surface as exceptions.
    /// </summary>
    private bool WriteHtml(AnimationProperties animationProperties)
    {
      var html = "<HTML>\n <HEAD>\n  <TITLE>" + animationProperties.HtmlFileName + "</TITLE>\n </HEAD>\n <BODY onLoad=\"Load()\">\n <FONT FACE=VERDANA SIZE=2><B>";
      html += animationProperties.HtmlFileName;
      html += "</B><BR>\n\t<IMG BORDER=1 STYLE=\"border-color:black\" ID=\"animated_image\"><BR>\n";
      html += "<FONT FACE=COURIER SIZE=2>\n" +
              "<SPAN ID=\"frame_title\" STYLE=\"position:relative;left:0;top:-15;color:black;background-color:white;padding:1px;border-width:1px;border-style:solid;border-color:black;display:inline;\"></SPAN>\n" +
              "&nbsp;</FONT><BR>\n" +
              "  <BUTTON ID=\"btnToggle\" onClick=\"start_stop()\" onDblClick=\"start_stop()\">";
      html += Localization.LocalizeString("Stop", 420) + "</BUTTON>&nbsp;\n" +
              "<BUTTON ID=\"btnFirst\" onClick=\"firstFrame()\" onDblClick=\"firstFrame()\" STYLE=\"width:35\">&lt;&lt;</BUTTON>&nbsp;\n" +
              "  <BUTTON ID=\"btnPrev\" onClick=\"prevFrame()\" onDblClick=\"prevFrame()\" STYLE=\"width:35\">&lt;</BUTTON>&nbsp;\n" +
              "  <BUTTON ID=\"btnNext\" onClick=\"nextFrame()\" onDblClick=\"nextFrame()\" STYLE=\"width:35\">&gt;</BUTTON>&nbsp;\n" +
              "  <BUTTON ID=\"btnLast\" onClick=\"lastFrame()\" onDblClick=\"lastFrame()\" STYLE=\"width:35\">&gt;&gt;</BUTTON>\n" +
              "  <FONT SIZE=1>\n" +
              "  <BR><BR>&nbsp;&nbsp;&nbsp;<INPUT ID=\"checkLoop\"";
      html += "\" TYPE=\"checkbox\" style=\"width:13;height:13;\">";
      html += Localization.LocalizeString("Loop continuously", 1897) +
              "\n  <BR>&nbsp;&nbsp;&nbsp;<INPUT ID=\"checkCounter\" TYPE=\"checkbox\" CHECKED onClick=\"showCounter(this.checked)\" style=\"width:13;height:13;\">";
      html += Localization.LocalizeString("Show frame counter", 2242) +
              "\n  </FONT>\n  <P>\n  <FONT COLOR=888888 SIZE=1>";
      html += Localization.LocalizeString("Animation created in", 2243) +
              " <A TARGET=_blank HREF=\"http://www.rhino3d.com\"><FONT COLOR=7777ff SIZE=1>Rhino</FONT></A>.</FONT>\n" +
              " </BODY>\n" +
              "</HTML>\n\n" +
              "<STYLE>\n" +
              "  button {width:75;height:25;font-family:mssansserif;font-size:8pt}\n" +
              "</STYLE>\n" +
              "<SCRIPT LANGUAGE=\"JavaScript\">\n" +
              "  var FRAME_DELAY = 75;\n" +
              "  var timeoutID;\n";
      // ImageCount is the number of frames recorded in this run.
      html += "  var ImageCount = " + string.Format("{0}", animationProperties.Images.Length);
      html += ";\n" +
              "  var Images = new Array();\n" +
              "  for( i=0; i < ImageCount; i++ )\n" +
              "  \tImages[i] = new Image();\n\n" +
              "  var currentImageIndex = 0;\n" +
              "  var bDisplayDate = ";
      // bDisplayDate is written as 1 or 0, and the script tests it to choose date captions over
      // frame numbers.
      var displayDates = 0;
      if (animationProperties.CaptureType == AnimationProperties.CaptureTypes.day_sun_study ||
          animationProperties.CaptureType == AnimationProperties.CaptureTypes.seasonal_sun_study)
      {
        displayDates = 1;
      }
      html += string.Format("{0};\n", displayDates);
      html += string.Format("  var Dates = new Array({0});\n", animationProperties.Dates.Length);
      StreamWriter sw;
      for (var i = 0; i < animationProperties.Images.Length; i++)
      {
        html += string.Format("Images[{0}].src = \"", i);
        html += animationProperties.Images[i];
        html += "\"\n";
      }

      html += "\n";
      for (var i = 0; i < animationProperties.Dates.Length; i++)
      {
        html += string.Format("Dates[{0}] = \"{1}", i, animationProperties.Dates[i]);
        html += "\"\n";
      }

      html += "\n\n" +
              "  function Load() {\n" +
              "    begin_animation();\n" +
              "  }\n\n" +
              "  function begin_animation() {\n" +
              "    stop_animation();\n" +
              "  \tEnableCtrls(\"stop\");\n" +
              "  \trun();\n" +
              "        bRunning = true;\n" +
              "  }\n\n  ";
      html += "function stop_animation() {\n" +
              "  \tEnableCtrls(\"start\");\n" +
              "  \tclearTimeout( timeoutID );\n" +
              "        bRunning = false;\n" +
              "  }\n\n  ";
      html += "function start_stop() {\n" +
              "    if (bRunning) {\n" +
              "      stop_animation();\n" +
              "    }\n" +
              "    else {\n" +
              "      begin_animation();\n" +
              "    }\n" +
              "  }\n\n  ";
      html += "function run() {\n" +
              "  \tif (nextFrame())\n" +
              "    \ttimeoutID = setTimeout( \"run()\", FRAME_DELAY );\n" +
              "  }\n\n  ";
      html += "function firstFrame() {\n" +
              "\tcurrentImageIndex = 0;\n" +
              "  \tdocument.all.animated_image.src = Images[currentImageIndex].src;\n" +
              "  \tDisplayCaption(currentImageIndex)\n" +
              "  }\n\n  ";
      html += "function prevFrame() {\n" +
              "  \tcurrentImageIndex--;\n" +
              "  \tif( currentImageIndex < 0 )\n" +
              "  \t\tcurrentImageIndex= Images.length - 1;\n" +
              "  \tdocument.all.animated_image.src = Images[currentImageIndex].src;\n" +
              "  \tDisplayCaption(currentImageIndex)\n" +
              "  }\n\n  ";
      // nextFrame wraps to the first image when Loop is checked. Otherwise it stops the animation,
      // rewinds to index 0 and returns false, which ends the run() timer chain.
      html += "function nextFrame() {\n" +
              "  \tcurrentImageIndex++;\n" +
              "  \tbRetVal = true;\n" +
              "  \tif( currentImageIndex >= Images.length ) {\n" +
              "  \t  if (document.all('checkLoop').checked) {\n" +
              "    \t\tcurrentImageIndex = 0;\n" +
              "  \t  }\n" +
              "  \t  else {\n" +
              "  \t    stop_animation();\n" +
              "  \t    currentImageIndex = 0;\n" +
              "  \t    bRetVal = false;\n" +
              "        return bRetVal;\n" +
              "  \t  }\n" +
              "  \t}\n" +
              "  \tdocument.all.animated_image.src = Images[currentImageIndex].src;\n" +
              "  \tDisplayCaption(currentImageIndex)\n" +
              "  \treturn bRetVal;\n" +
              "  }\n" +
              "\n" +
              "  ";
      html += "function lastFrame() {\n" +
              "\tcurrentImageIndex = Images.length - 1;\n" +
              "  \tdocument.all.animated_image.src = Images[currentImageIndex].src;\n" +
              "  \tDisplayCaption(currentImageIndex)\n" +
              "  }\n" +
              "\n" +
              " ";
      html += "function DisplayCaption(nFrameNumber) {\n" +
              "\t  document.all.frame_title.innerHTML =  (nFrameNumber + 1)\n" +
              " if (bDisplayDate) {\n" +
              "    \tdocument.all.frame_title.innerHTML = Dates[nFrameNumber];\n" +
              " }\n" +
              "  }\n\n\n";

      html += "  function EnableCtrls(sCtl) {\n" +
              "\tif (sCtl == \"stop\") {\n" +
              "\t\t//document.all(\"btnStop\").disabled = false;\n" +
              "\t\t//document.all(\"btnStart\").disabled = true;\n" +
              "\n" +
              "\t\tdocument.all(\"btnFirst\").disabled = true; \n" +
              "\t\tdocument.all(\"btnPrev\").disabled = true; \n" +
              "\t\tdocument.all(\"btnNext\").disabled = true; \n" +
              "\t\tdocument.all(\"btnLast\").disabled = true; \n" +
              "                document.all(\"btnToggle\").innerText = \"";
      html += Localization.LocalizeString("Stop", 2244) +
              "\";\n" +
              "\t}\n" +
              "\tif (sCtl == \"start\") {\n" +
              "\t\t//document.all(\"btnStop\").disabled = true; \n" +
              "\t\t//document.all(\"btnStart\").disabled = false;\n" +
              "\n" +
              "\t\tdocument.all(\"btnFirst\").disabled = false;\n" +
              "\t\tdocument.all(\"btnPrev\").disabled = false;\n" +
              "\t\tdocument.all(\"btnNext\").disabled = false;\n" +
              "\t\tdocument.all(\"btnLast\").disabled = false;\n" +
              "                document.all(\"btnToggle\").innerText = \"";
      html += Localization.LocalizeString("Start", 2245) +
              "\";\n" +
              "\t}\n" +
              "  }\n\n" +
              "  function showCounter(bShow) {\n" +
              "    if (bShow) {\n" +
              "      document.all('frame_title').style.display = \"inline\";\n" +
              "    }\n" +
              "    else {\n" +
              "      document.all('frame_title').style.display = \"none\";\n" +
              "    }\n" +
              "  }\n" +
              "</SCRIPT>\n";

      // File.CreateText overwrites any existing file at this path.
      sw = File.CreateText(animationProperties.HtmlFullPath);
      sw.Write(html);
      sw.Flush();
      sw.Close();
      return true;
    }

    /// <summary>
    /// Validates the stored animation, runs an option prompt until the user presses Enter, then
    /// records the frames and writes the HTML page. The frame count must be at least 1 and match
    /// both point arrays, or there is nothing set up to record.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var autoExecuteHtml = false;

      var animationProperties = doc.AnimationProperties;
      var folderName = animationProperties.FolderName;
      if (animationProperties.FrameCount < 1 ||
          animationProperties.FrameCount != animationProperties.CameraPoints.Length ||
          animationProperties.FrameCount != animationProperties.TargetPoints.Length)
      {
        RhinoApp.WriteLine(Localization.LocalizeString("No animation is currently set. There is nothing to record",
          2246));
        return Result.Failure;
      }

      var autoExecute = new OptionToggle(autoExecuteHtml,
        Localization.LocalizeCommandOptionValue("No", 2256),
        Localization.LocalizeCommandOptionValue("Yes", 2257));
      // Realtime passes per captured frame, default 50 and limited to 1 through 100000; only
      // viewport captures use it.
      var renderPasses = new OptionInteger(50, 1, 100000);

      var gs = new GetOption();
      gs.SetCommandPrompt(Localization.LocalizeString("Press Enter to start recording", 2247));
      gs.AcceptNothing(true);

      while (true)
      {
        // Options are rebuilt on each pass so the TargetFolder option shows the folder chosen on
        // the previous pass.
        gs.ClearCommandOptions();
        var folderOptionIndex =
          gs.AddOption(Localization.LocalizeCommandOptionName("TargetFolder", 2253),
            new LocalizeStringPair(folderName, folderName));
        gs.AddOptionToggle(Localization.LocalizeCommandOptionName("RunAnimation", 2254), ref autoExecute);
        gs.AddOptionInteger(Localization.LocalizeCommandOptionName("NumberOfPassesForRealtimeDisplay", 2255),
          ref renderPasses);

        var got = gs.Get();
        // Cancelling the prompt aborts the whole command.
        if (gs.CommandResult() != Result.Success)
        {
          return Result.Failure;
        }

        if (gs.Result() == GetResult.Nothing)
        {
          // user hit enter to record
          break;
        }

        if (got == GetResult.Option)
        {
          var option = gs.Option();
          if (option.Index == folderOptionIndex)
          {
            // Interactive runs browse with a folder dialog, where cancelling keeps the old folder.
            // Scripted runs read the folder as a string, and cancelling that ends the command with
            // its result.
            if (mode == RunMode.Interactive)
            {
              var dialog = new SelectFolderDialog();
              var globalName = Localization.LocalizeString("Rhino Animation - Browse for Folder", 2248);
              dialog.Title = globalName;
              var result = dialog.ShowDialog(RhinoEtoApp.MainWindow);
              if (result == DialogResult.Ok)
              {
                folderName = dialog.Directory;
              }
            }
            else
            {
              var outFolderName = folderName;
              var res = RhinoGet.GetString(Localization.LocalizeString("Enter target folder", 2249), false, ref outFolderName);
              if (res != Result.Success)
              {
                return res;
              }
              folderName = outFolderName;
            }
          }
        }
      }

      // An empty folder is rejected before anything is created or rendered.
      if (string.IsNullOrWhiteSpace(folderName))
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Target folder for animation incorrect", 2250));
        return Result.Failure;
      }

      animationProperties.FolderName = folderName;
      // Creates the folder and any missing parent folders, and leaves an existing folder as it is.
      Directory.CreateDirectory(animationProperties.FolderName);

      var renderRes = RenderAnimation(doc, animationProperties, renderPasses.CurrentValue);
      if (renderRes != Result.Success)
      {
        return renderRes;
      }

      if (!WriteHtml(animationProperties))
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Problem writing HTML file", 2251));
        return Result.Failure;
      }

      RhinoApp.WriteLine(Localization.LocalizeString("HTML file written to:", 2252));
      RhinoApp.WriteLine(animationProperties.HtmlFullPath);

      // RunAnimation opens the written page through Rhino's _Run command, and only after recording
      // and writing have both succeeded.
      if (autoExecute.CurrentValue)
      {
        RhinoApp.RunScript(doc.RuntimeSerialNumber, "! _Run \"" + animationProperties.HtmlFullPath + "\"", false);
      }

      return Result.Success;
    }
  }
}

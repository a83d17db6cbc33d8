/*
 * Builds the WinForms rows that edit one mission element and returns them as an array for a panel
 * to host. Each GenerateControls reads the element's current values, creates labelled rows and
 * wires closures over those rows. Most edits only reveal a hidden Apply/Cancel row: Apply writes
 * the row values back and pushes the change through MainView.Mission, and Cancel reloads the rows
 * from the stored values. Some rows write straight through instead, such as the survey checkboxes,
 * camera preset, start-point swap and VTOL mode. Every returned control is disabled if
 * MainView.MissionLocked is set when the rows are built.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Localization;
using torsaFen.MissionStorage;

namespace torsaFen.Forms.CustomControls.MissionElementUi
{
    /// <summary>
    /// Survey grid editor; its closures keep sGrid and the rows alive and change sGrid directly, so
    /// every edit lands on the object passed in.
    /// </summary>
    public static class UI_SurveyGrid
    {
        /// <summary>
        /// WaypointID is the mission item refreshed after each change. The Add calls at the end set
        /// the layout order, so moving a row on screen means moving its Add call.
        /// </summary>
        static public Control[] GenerateControls(int WaypointID, SurveyMissionItem sGrid, ref LanguageProvider L) 
        {
            
            List<Control> UiControls = new List<Control>();

            // Read-only stats taken from sGrid.GroundRes and refreshed only after Apply or a
            // preset change; e.g. a GSD_CM of 1.234 shows as "1.23" and a width of 45.67 as
            // "45.7".
            SingleRowTable groundSampling = new SingleRowTable(L.GetResourceValue("Ground Sampling(cm/pix):"), sGrid.GroundRes.GSD_CM.ToString("0.00"));
            SingleRowTable groundResWidth = new SingleRowTable(L.GetResourceValue("GroundRes Width(m):"), sGrid.GroundRes.GroundResWidth.ToString("0.0"));
            SingleRowTable groundResHeight = new SingleRowTable(L.GetResourceValue("GroundRes Height(m):"), sGrid.GroundRes.GroundResHeight.ToString("0.0"));
            // Shown only for a Lidar payload flown above the camera's maxRecomendedHeight, e.g.
            // Altitude 80 against a limit of 50; it is re-evaluated after Apply and Cancel, not
            // while typing.
            SingleRowLabelBox altitudeWarningBox = new SingleRowLabelBox(L.GetResourceValue("Note: for the best results and to achieve a 3cm accuracy and precision, it is advised to plan your mission at a height of 50 meters."), null) 
            { Visible = sGrid.Altitude > sGrid.Camera.maxRecomendedHeight && sGrid.Camera.payloadType == PhotoCamera.PayloadType.Lidar
            };
            // Starts hidden; any numeric row edit makes it visible, and Apply or Cancel hides it
            // again.
            SingleRowButtonApplyCancel applyActionButton = new SingleRowButtonApplyCancel(L.GetResourceValue("Apply"), L.GetResourceValue("Cancel"),true, true) { Name = "ApplyButton", Visible = false };

            // The label follows the frame: a relative frame wins, otherwise terrain following
            // gives "Over Terrain", otherwise absolute. The context-menu handlers rebuild the same
            // choice after changing the frame. Apply checks the value against the row's MinValue
            // and MaxValue, here built from 20 and float.MaxValue.
            SingleRowTextBox surveyAltitude = new SingleRowTextBox(
                sGrid.frame == (int)MavLinkNet.MavFrame.GlobalRelativeAlt ? L.GetResourceValue("Altitude Relative (m):") : sGrid.DoTerrainFollowing ? L.GetResourceValue("Over Terrain (m):") : L.GetResourceValue("Altitude Absolute (m):"), (float)sGrid.Altitude, 20f, float.MaxValue, 10f);

            // Second altitude for the cross pattern, labelled by the same frame rule.
            SingleRowTextBox surveyAltitude2 = new SingleRowTextBox(
                sGrid.frame == (int)MavLinkNet.MavFrame.GlobalRelativeAlt ? L.GetResourceValue("Altitude2 Relative (m):") : sGrid.DoTerrainFollowing ? L.GetResourceValue("Over Terrain2 (m):") : L.GetResourceValue("Altitude2 Absolute (m):"), (float)sGrid.Altitude2, 20f, float.MaxValue, 10f);
            // Collapsed to zero height rather than hidden while cross pattern is off; the
            // cross-pattern checkbox handler applies this rule again.
            surveyAltitude2.Height = sGrid.DoCrosspattern ? surveyAltitude.Height : 0;

            SingleRowTextBox surveyAltitudeRange = new SingleRowTextBox(L.GetResourceValue("Terrain Range (m):"), (float)sGrid.terrain_follow_alt_range_m, 0f, 100f, 1f, true);
            // The terrain range row takes the altitude row's height only while terrain following
            // is on, and is collapsed to 0 otherwise.
            surveyAltitudeRange.Height = sGrid.DoTerrainFollowing ? surveyAltitude.Height : 0;

            SingleRowTextBox surveyAngleRow = new SingleRowTextBox(L.GetResourceValue("Angle (deg):"), (float)sGrid.Angle, 0f, 359f, 10f);

            // sGrid keeps distances in autopilot units and the rows show display units; the limits
            // 5 and 100000 are converted too, so they follow the unit setting. Apply converts back
            // with DistanceToApUnits.
            SingleRowTextBox surveySpacingRow = new SingleRowTextBox(
                L.GetResourceValue("Spacing") + " (" + MainView.UnitsConverter.GetDistanceUnits + "):",
                (float)MainView.UnitsConverter.DistanceToDisplayUnits(sGrid.Spacing),
                (float)MainView.UnitsConverter.DistanceToDisplayUnits(5),
                (float)MainView.UnitsConverter.DistanceToDisplayUnits(100000),
                (float)MainView.UnitsConverter.DistanceToDisplayUnits(10), true);

            // Trigger distance, limited to 1 to 100000 before conversion; it is shown only for
            // photo-camera payloads.
            SingleRowTextBox surveyTriggerDistanceRow = new SingleRowTextBox(L.GetResourceValue("Trigger distance") + " (" + MainView.UnitsConverter.GetDistanceUnits + "):",
                (float)MainView.UnitsConverter.DistanceToDisplayUnits(sGrid.TrigDist),
                (float)MainView.UnitsConverter.DistanceToDisplayUnits(1),
                (float)MainView.UnitsConverter.DistanceToDisplayUnits(100000),
                (float)MainView.UnitsConverter.DistanceToDisplayUnits(10), true);

            // Turnaround is stored as sGrid.Overshoot.
            SingleRowTextBox surveyTurnaroundDistanceRow = new SingleRowTextBox(L.GetResourceValue("Turnaround") + " (" + MainView.UnitsConverter.GetDistanceUnits + "):",
                (float)MainView.UnitsConverter.DistanceToDisplayUnits(sGrid.Overshoot),
                (float)MainView.UnitsConverter.DistanceToDisplayUnits(1),
                (float)MainView.UnitsConverter.DistanceToDisplayUnits(100000),
                (float)MainView.UnitsConverter.DistanceToDisplayUnits(10), true);

            // Range 0 to 30; Apply truncates the value to int.
            SingleRowTextBox surveySeparationRow = new SingleRowTextBox(L.GetResourceValue("Lane separation:"), sGrid.LaneSeparation, 0, 30, 1, true);

            //CameraPreset
            SingleRowComboBox cameraPreset = new SingleRowComboBox(L.GetResourceValue("Camera preset:"),
                sGrid.Camera.CameraPresetName.Length > 0 ? sGrid.Camera.CameraPresetName : L.GetResourceValue("Not Set"),
                CameraPreset.GetInstance().GetCameraPresets());

            // Percentages from 0 to 99; Apply compares them with the camera's stored values to
            // decide whether the percentages or the distances drive the recalculation.
            SingleRowTextBox surveySidelap = new SingleRowTextBox(L.GetResourceValue("Sidelap %:"), sGrid.Camera.Sidelap, 0, 99, 1, true);
            SingleRowTextBox surveyOverlap = new SingleRowTextBox(L.GetResourceValue("Overlap %:"), sGrid.Camera.Overlap, 0, 99, 1, true);

            // Calibration shapes toggle, shown only for payloads other than a photo camera and
            // written to sGrid at once.
            SingleRowCheckBox enableCalibration = new SingleRowCheckBox("Calibration: ", "Enabled", sGrid.EnableCalibrationShapes);

            SingleRowButton swapStartPoint = new SingleRowButton(L.GetResourceValue("Swap start point"), true);

            SingleRowCheckBox footprintDrawRow = new SingleRowCheckBox(L.GetResourceValue("Helper:"), L.GetResourceValue("Draw footprints"), sGrid.CalculateFootPrints);

            SingleRowCheckBox doCrossFlight = new SingleRowCheckBox(L.GetResourceValue("Cross pattern:"), L.GetResourceValue("Enable"), sGrid.DoCrosspattern);


            // Create and wire the context menu for the altitude labels; a ref parameter can't be
            // used in the handlers, so they translate through a copy.
            LanguageProvider lang = L;
            // One menu serves both altitude labels, so choosing a frame from either label relabels
            // both rows.
            ContextMenu altitudeContextMenu = new ContextMenu();
            surveyAltitude.LabelContextMenu = altitudeContextMenu;
            surveyAltitude2.LabelContextMenu = altitudeContextMenu;

            MenuItem absoluteItem = new MenuItem(L.GetResourceValue("Absolute"));
            MenuItem relativeItem = new MenuItem(L.GetResourceValue("Relative"));
            MenuItem terrainItem = new MenuItem(L.GetResourceValue("Terrain"));

            // Frame changes take effect at once, without Apply: the grid and the mission waypoint
            // both switch to Global with terrain following off, then the labels and the terrain
            // range row are refreshed.
            absoluteItem.Click += (s, e) =>
            {
                sGrid.DoTerrainFollowing = false;
                sGrid.frame = (int)MavLinkNet.MavFrame.Global;
                MainView.Mission.ModifyWaypointFrame(WaypointID, MavLinkNet.MavFrame.Global, false);
                surveyAltitude.LabelText = sGrid.frame == (int)MavLinkNet.MavFrame.GlobalRelativeAlt ? lang.GetResourceValue("Altitude Relative (m):") : sGrid.DoTerrainFollowing ? lang.GetResourceValue("Over Terrain (m):") : lang.GetResourceValue("Altitude Absolute (m):");
                surveyAltitude2.LabelText = sGrid.frame == (int)MavLinkNet.MavFrame.GlobalRelativeAlt ? lang.GetResourceValue("Altitude2 Relative (m):") : sGrid.DoTerrainFollowing ? lang.GetResourceValue("Over Terrain2 (m):") : lang.GetResourceValue("Altitude2 Absolute (m):");
                surveyAltitudeRange.Height = sGrid.DoTerrainFollowing ? surveyAltitude.Height : 0;
            };

            // Same as the absolute handler, but with GlobalRelativeAlt, which the label rule
            // checks first.
            relativeItem.Click += (s, e) =>
            {
                sGrid.DoTerrainFollowing = false;
                sGrid.frame = (int)MavLinkNet.MavFrame.GlobalRelativeAlt;
                MainView.Mission.ModifyWaypointFrame(WaypointID, MavLinkNet.MavFrame.GlobalRelativeAlt, false);
                surveyAltitude.LabelText = sGrid.frame == (int)MavLinkNet.MavFrame.GlobalRelativeAlt ? lang.GetResourceValue("Altitude Relative (m):") : sGrid.DoTerrainFollowing ? lang.GetResourceValue("Over Terrain (m):") : lang.GetResourceValue("Altitude Absolute (m):");
                surveyAltitude2.LabelText = sGrid.frame == (int)MavLinkNet.MavFrame.GlobalRelativeAlt ? lang.GetResourceValue("Altitude2 Relative (m):") : sGrid.DoTerrainFollowing ? lang.GetResourceValue("Over Terrain2 (m):") : lang.GetResourceValue("Altitude2 Absolute (m):");
                surveyAltitudeRange.Height = sGrid.DoTerrainFollowing ? surveyAltitude.Height : 0;
            };

            // Terrain following still uses the Global frame; only the DoTerrainFollowing flag
            // makes the labels read "Over Terrain" and shows the range row.
            terrainItem.Click += (s, e) =>
            {
                sGrid.DoTerrainFollowing = true;
                sGrid.frame = (int)MavLinkNet.MavFrame.Global;
                MainView.Mission.ModifyWaypointFrame(WaypointID, MavLinkNet.MavFrame.Global, false);
                surveyAltitude.LabelText = sGrid.frame == (int)MavLinkNet.MavFrame.GlobalRelativeAlt ? lang.GetResourceValue("Altitude Relative (m):") : sGrid.DoTerrainFollowing ? lang.GetResourceValue("Over Terrain (m):") : lang.GetResourceValue("Altitude Absolute (m):");
                surveyAltitude2.LabelText = sGrid.frame == (int)MavLinkNet.MavFrame.GlobalRelativeAlt ? lang.GetResourceValue("Altitude2 Relative (m):") : sGrid.DoTerrainFollowing ? lang.GetResourceValue("Over Terrain2 (m):") : lang.GetResourceValue("Altitude2 Absolute (m):");
                surveyAltitudeRange.Height = sGrid.DoTerrainFollowing ? surveyAltitude.Height : 0;
            };

            altitudeContextMenu.MenuItems.AddRange(new MenuItem[] { absoluteItem, relativeItem, terrainItem });

            // Photo-camera payloads show trigger distance, cross pattern, footprints, overlap,
            // ground height and GSD; any other payload shows the calibration toggle instead.
            // Width, sidelap and spacing rows are not touched here.
            Action toggleFieldVisibility = () =>
            {
                var IsPhotoCamera = sGrid.Camera.payloadType == PhotoCamera.PayloadType.PhotoCamera;
                surveyTriggerDistanceRow.Visible = IsPhotoCamera;
                doCrossFlight.Visible = IsPhotoCamera;
                footprintDrawRow.Visible = IsPhotoCamera;
                surveyOverlap.Visible = IsPhotoCamera;

                enableCalibration.Visible = !IsPhotoCamera;

                groundResHeight.Visible = IsPhotoCamera;
                groundSampling.Visible = IsPhotoCamera;
            };

            
            /* GENERAL UI CONTROLS CALLBACKS */
            toggleFieldVisibility();

            // Numeric rows write nothing on change; they only reveal Apply, so several edits are
            // applied or cancelled together.
            surveyAltitude.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };
            surveyAltitude2.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };
            surveyAngleRow.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };
            surveyAltitudeRange.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };
            surveySpacingRow.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };
            surveyTriggerDistanceRow.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };
            surveyTurnaroundDistanceRow.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };
            surveySeparationRow.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };
            surveySidelap.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };
            surveyOverlap.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };

            // Fixed order: validate altitudes, copy plain values, settle the distance/percentage
            // pair, recalculate camera settings, refresh stats, then regenerate the grid and
            // notify the mission.
            applyActionButton.OnApplyPressed += (s, e) =>
            {
                // Accepted range is MinValue inclusive to MaxValue exclusive; e.g. 15 m against a
                // minimum of 20 returns at once, leaving every later field unwritten and Apply
                // still visible.
                if ((surveyAltitude.Value >= surveyAltitude.MinValue) && (surveyAltitude.Value < surveyAltitude.MaxValue))
                    sGrid.Altitude = surveyAltitude.Value;
                else return;

                // Checked even when cross pattern is off; if this check fails, Altitude has
                // already been written but nothing after it has.
                if ((surveyAltitude2.Value >= surveyAltitude2.MinValue) && (surveyAltitude2.Value < surveyAltitude2.MaxValue))
                    sGrid.Altitude2 = surveyAltitude2.Value;
                else return;

                sGrid.Angle = surveyAngleRow.Value;
                sGrid.terrain_follow_alt_range_m = surveyAltitudeRange.Value;
                sGrid.Overshoot = (float)MainView.UnitsConverter.DistanceToApUnits(surveyTurnaroundDistanceRow.Value);
                sGrid.LaneSeparation = (int)surveySeparationRow.Value;

                // If neither percentage changed, a typed distance is assumed: trigger distance and
                // spacing are stored and the overlap and sidelap rows are recomputed from them
                // against the ground footprint, so the percentage lines below save those
                // recomputed values. If a percentage changed, this block is skipped and the
                // percentages win.
                if (sGrid.Camera.Sidelap == (int)surveySidelap.Value && sGrid.Camera.Overlap == (int)surveyOverlap.Value)
                {
                    // Compared in display units with exact equality, so a change in either
                    // distance recalculates both.
                    if ((surveyTriggerDistanceRow.Value != MainView.UnitsConverter.DistanceToDisplayUnits(sGrid.TrigDist)) || (surveySpacingRow.Value != MainView.UnitsConverter.DistanceToDisplayUnits(sGrid.Spacing)))
                    {
                        sGrid.TrigDist = (float)MainView.UnitsConverter.DistanceToApUnits(surveyTriggerDistanceRow.Value);
                        surveyOverlap.Value = (int)sGrid.Camera.GetOverlap(sGrid.TrigDist, sGrid.GroundRes.GroundResHeight);
                        sGrid.Spacing = (float)MainView.UnitsConverter.DistanceToApUnits(surveySpacingRow.Value);
                        surveySidelap.Value = (int)sGrid.Camera.GetSidelap(sGrid.Spacing, sGrid.GroundRes.GroundResWidth);
                    }
                }

                //cam changes
                sGrid.Camera.Sidelap = (int)surveySidelap.Value;
                sGrid.Camera.Overlap = (int)surveyOverlap.Value;


                // Camera-derived values are recalculated here; the stats below are read after it
                // so they show the new ground resolution.
                sGrid.UpdateCameraSettings();

                //Ground resolution update
                groundSampling.Value = sGrid.GroundRes.GSD_CM.ToString("0.00");
                groundResHeight.Value = sGrid.GroundRes.GroundResHeight.ToString("0.0");
                groundResWidth.Value = sGrid.GroundRes.GroundResWidth.ToString("0.0");

                //might get changed

                if (sGrid.Camera.Overlap > 0)
                {
                    // With a non-zero overlap, the stored TrigDist is taken as the result and
                    // copied to the row; with zero overlap, the typed row value is stored instead.
                    // Spacing below follows the same rule with sidelap.
                    surveyTriggerDistanceRow.Value = (float)MainView.UnitsConverter.DistanceToDisplayUnits(sGrid.TrigDist); //Update trigger distance in case it got changed
                }
                else
                {
                    sGrid.TrigDist = MainView.UnitsConverter.DistanceToApUnits(surveyTriggerDistanceRow.Value);
                }

                if (sGrid.Camera.Sidelap > 0)
                {
                    surveySpacingRow.Value = (float)MainView.UnitsConverter.DistanceToDisplayUnits(sGrid.Spacing); //Update spacing in case it got changed
                }
                else
                {
                    sGrid.Spacing = MainView.UnitsConverter.DistanceToApUnits(surveySpacingRow.Value);
                }

                // sGrid is regenerated first, then the mission item is refreshed as a Modify.
                sGrid.Update();

                MainView.Mission.ForceMissionUpdate(WaypointID, Mission.Action.Modify);

                applyActionButton.Visible = false;
                altitudeWarningBox.Visible = sGrid.Altitude > sGrid.Camera.maxRecomendedHeight && sGrid.Camera.payloadType == PhotoCamera.PayloadType.Lidar;
            };
            // Cancel reloads every row from sGrid and writes nothing back; the button is hidden
            // last, so it ends hidden even if assigning Value raises OnValueChanged.
            applyActionButton.OnCancelPressed += (s, e) =>
            {
                surveyAltitude.Value = (float)sGrid.Altitude;
                surveyAltitudeRange.Value = (float)sGrid.terrain_follow_alt_range_m;
                surveyAltitude2.Value = (float)sGrid.Altitude2;
                surveyAngleRow.Value = (float)sGrid.Angle;
                surveySpacingRow.Value = (float)MainView.UnitsConverter.DistanceToDisplayUnits(sGrid.Spacing);
                surveyTurnaroundDistanceRow.Value = (float)MainView.UnitsConverter.DistanceToDisplayUnits(sGrid.Overshoot);
                surveySeparationRow.Value = sGrid.LaneSeparation;
                surveyTriggerDistanceRow.Value = (float)MainView.UnitsConverter.DistanceToDisplayUnits(sGrid.TrigDist);
                surveySidelap.Value = sGrid.Camera.Sidelap;
                surveyOverlap.Value = sGrid.Camera.Overlap;

                applyActionButton.Visible = false;
                altitudeWarningBox.Visible = sGrid.Altitude > sGrid.Camera.maxRecomendedHeight && sGrid.Camera.payloadType == PhotoCamera.PayloadType.Lidar;
            };


            //PRESETS

            cameraPreset.OnValueChanged += (s, e) =>
            {
                // A null selection keeps the previous preset name, but the rest of the handler
                // still runs.
                if (cameraPreset.SelectedValue != null)
                    sGrid.Camera.CameraPresetName = cameraPreset.SelectedValue;

                toggleFieldVisibility();

                // Photo-camera branch: checkbox states are copied into sGrid, settings are
                // recalculated, and the stats, spacing and trigger rows are refreshed from the
                // result before the grid is regenerated.
                if (sGrid.Camera.payloadType == PhotoCamera.PayloadType.PhotoCamera)
                {
                    sGrid.CalculateFootPrints = footprintDrawRow.IsChecked;
                    sGrid.DoCrosspattern = doCrossFlight.IsChecked;
                    sGrid.UpdateCameraSettings();
                    //Ground resolution update
                    groundSampling.Value = sGrid.GroundRes.GSD_CM.ToString("0.00");
                    groundResHeight.Value = sGrid.GroundRes.GroundResHeight.ToString("0.0");
                    groundResWidth.Value = sGrid.GroundRes.GroundResWidth.ToString("0.0");
                    surveySpacingRow.Value = (float)MainView.UnitsConverter.DistanceToDisplayUnits(sGrid.Spacing);
                    surveyTriggerDistanceRow.Value = (float)MainView.UnitsConverter.DistanceToDisplayUnits(sGrid.TrigDist);
                    sGrid.Update();

                    MainView.Mission.ForceMissionUpdate(WaypointID, Mission.Action.Modify);
                }
                else
                {
                    // Other payloads force the altitude to the camera's recommended maximum and
                    // switch off cross pattern and footprints in sGrid. The rows are refreshed to
                    // match, apart from trigger distance, which is hidden for these payloads.
                    sGrid.Altitude = sGrid.Camera.maxRecomendedHeight;
                    sGrid.DoCrosspattern = false;
                    sGrid.CalculateFootPrints = false;
                    sGrid.UpdateCameraSettings();
                    surveyAltitude.Value = sGrid.Camera.maxRecomendedHeight;
                    //Ground resolution update
                    groundSampling.Value = sGrid.GroundRes.GSD_CM.ToString("0.00");
                    groundResHeight.Value = sGrid.GroundRes.GroundResHeight.ToString("0.0");
                    groundResWidth.Value = sGrid.GroundRes.GroundResWidth.ToString("0.0");
                    surveySpacingRow.Value = (float)MainView.UnitsConverter.DistanceToDisplayUnits(sGrid.Spacing);
                    sGrid.Update();
                    MainView.Mission.ForceMissionUpdate(WaypointID, Mission.Action.Modify);
                }
            };

            // Swapping the start point writes at once and regenerates the grid without going
            // through Apply.
            swapStartPoint.OnPressed += (s, e) =>
            {
                sGrid.SwitchGridStartPoint();
                sGrid.Update();
                MainView.Mission.ForceMissionUpdate(WaypointID, Mission.Action.Modify);
            };

            // Checkbox rows write straight into sGrid and refresh the mission, bypassing Apply.
            footprintDrawRow.OnValueChanged += (s, e) =>
            {
                sGrid.CalculateFootPrints = footprintDrawRow.IsChecked;
                sGrid.Update();
                MainView.Mission.ForceMissionUpdate(WaypointID, Mission.Action.Modify);
            };

            enableCalibration.OnValueChanged += (s, e) =>
            {
                sGrid.EnableCalibrationShapes = enableCalibration.IsChecked;
                sGrid.Update();
                MainView.Mission.ForceMissionUpdate(WaypointID, Mission.Action.Modify);
            };

            doCrossFlight.OnValueChanged += (s, e) =>
            {
                sGrid.DoCrosspattern = doCrossFlight.IsChecked;
                // Expands or collapses the second altitude row to match.
                surveyAltitude2.Height = sGrid.DoCrosspattern ? surveyAltitude.Height : 0;
                sGrid.Update();
                MainView.Mission.ForceMissionUpdate(WaypointID, Mission.Action.Modify);
            };


            //util stats
            UiControls.Add(groundSampling);
            UiControls.Add(groundResWidth);
            UiControls.Add(groundResHeight);
            UiControls.Add(applyActionButton);

            UiControls.Add(surveySidelap);
            UiControls.Add(surveyOverlap);

            UiControls.Add(cameraPreset);
            UiControls.Add(enableCalibration);
            UiControls.Add(footprintDrawRow);
            UiControls.Add(doCrossFlight);

            UiControls.Add(swapStartPoint);

            UiControls.Add(surveySeparationRow);
            UiControls.Add(surveyTurnaroundDistanceRow);
            UiControls.Add(surveyTriggerDistanceRow);
            UiControls.Add(surveySpacingRow);
            UiControls.Add(surveyAngleRow);
            UiControls.Add(altitudeWarningBox);
            
            //Terrain Following
            UiControls.Add(surveyAltitudeRange);


            // Crosspattern second altitude
            UiControls.Add(surveyAltitude2);
            //very top
            UiControls.Add(surveyAltitude);

            // MissionLocked is read once, when the rows are built.
            foreach (Control control in UiControls) {
                control.Enabled = !MainView.MissionLocked;
            }
            return UiControls.ToArray();
        }
    }

    /// <summary>
    /// Generic editor for a command's position, altitude and four raw parameters, all committed
    /// together by Apply.
    /// </summary>
    public static class UI_UnknownCommand
    {
        static public Control[] GenerateControls(int WaypointID, Utilities.Locationwp wp, ref LanguageProvider L)
        {
            List<Control> UiControls = new List<Control>();
                        
            SingleRowButtonApplyCancel applyActionButton = new SingleRowButtonApplyCancel(L.GetResourceValue("Apply"), L.GetResourceValue("Cancel"), true, true) { Name = "ApplyButton", Visible = false };


            // The shared altitude rows call back to reveal Apply. The last control of the returned
            // array is taken as the altitude value box, so the helper must keep it last, or the as
            // cast yields null. The single ID is wrapped because the helper takes an array.
            Control[] altitudeRowControls = SingleRowAltitudeControl.GenerateControls(new int[] { WaypointID }, wp, () => applyActionButton.Visible = true, ref L);

            SingleRowTextBox altitudeRow = altitudeRowControls[altitudeRowControls.Length - 1] as SingleRowTextBox;

            // Latitude and longitude rows span float.MinValue to float.MaxValue.
            SingleRowTextBox latitudeRow = new SingleRowTextBox(L.GetResourceValue("Latitude:"), (float)wp.lat, float.MinValue, float.MaxValue, 1f);
            SingleRowTextBox longitudeRow = new SingleRowTextBox(L.GetResourceValue("Longitude:"), (float)wp.lng, float.MinValue, float.MaxValue, 1f);
            SingleRowTextBox param1Row = new SingleRowTextBox(L.GetResourceValue("Parameter 1:"), wp.p1, float.MinValue, float.MaxValue, 1f);
            SingleRowTextBox param2Row = new SingleRowTextBox(L.GetResourceValue("Parameter 2:"), wp.p2, float.MinValue, float.MaxValue, 1f);
            SingleRowTextBox param3Row = new SingleRowTextBox(L.GetResourceValue("Parameter 3:"), wp.p3, float.MinValue, float.MaxValue, 1f);
            SingleRowTextBox param4Row = new SingleRowTextBox(L.GetResourceValue("Parameter 4:"), wp.p4, float.MinValue, float.MaxValue, 1f);

            param1Row.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };
            param2Row.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };
            param3Row.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };
            param4Row.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };

            latitudeRow.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };
            longitudeRow.OnValueChanged += (s, e) => { applyActionButton.Visible = true; };
            

            applyActionButton.OnApplyPressed += (s, e) =>
            {
                // Parameters are written first, then the position built from the latitude,
                // longitude and altitude rows.
                MainView.Mission.ModifyParams(WaypointID, (float)param1Row.Value, (float)param2Row.Value, (float)param3Row.Value, (float)param4Row.Value, true);
                Utilities.PointLatLngAlt position = new Utilities.PointLatLngAlt(latitudeRow.Value, longitudeRow.Value, altitudeRow.Value);
                MainView.Mission.ModifyPosition(WaypointID, position);

                applyActionButton.Visible = false;
            };
            applyActionButton.OnCancelPressed += (s, e) =>
            {
                // Restores from wp as it was passed in when the rows were built.
                altitudeRow.Value = wp.alt;
                latitudeRow.Value = (float)wp.lat;
                longitudeRow.Value = (float)wp.lng;
                param1Row.Value = wp.p1;
                param2Row.Value = wp.p2;
                param3Row.Value = wp.p3;
                param4Row.Value = wp.p4;

                applyActionButton.Visible = false;
            };


            // Controls Z ordering
            UiControls.Add(applyActionButton);

            UiControls.Add(param4Row);
            UiControls.Add(param3Row);
            UiControls.Add(param2Row);
            UiControls.Add(param1Row);

            UiControls.Add(longitudeRow);
            UiControls.Add(latitudeRow);

            UiControls.AddRange(altitudeRowControls);


            foreach (Control control in UiControls)
            {
                control.Enabled = !MainView.MissionLocked;
            }
            return UiControls.ToArray();
        }
    }

    /// <summary>
    /// Edits a transition command's mode, held in param 1: 3 is copter and 4 is airplane.
    /// </summary>
    public static class UI_VtolTransitionMode
    {
        static public Control[] GenerateControls(int WaypointID, Utilities.Locationwp wp, ref LanguageProvider L)
        {
            List<Control> UiControls = new List<Control>();

            string strModeCurrent = "";
            // Any other param 1 shows "Unknown mode", which is not one of the two items.
            if (wp.p1 == 3) strModeCurrent = L.GetResourceValue("Copter mode");
            else if (wp.p1 == 4) strModeCurrent = L.GetResourceValue("Airplane mode");
            else strModeCurrent = L.GetResourceValue("Unknown mode");

            SingleRowComboBox transitionModeRow = new SingleRowComboBox(
                L.GetResourceValue("Mode:"),
                strModeCurrent,
                new string[] {
                    L.GetResourceValue("Copter mode"),
                    L.GetResourceValue("Airplane mode")
                }
            );

            transitionModeRow.OnValueChanged += (s, e) =>
            {
                // Item order maps back to the parameter: index 0 + 3 = 3 (copter), index 1 + 3 = 4
                // (airplane). It is written at once, with no Apply step.
                MainView.Mission.ModifyParam1(WaypointID, transitionModeRow.SelectedIndex + 3, false);
            };

            UiControls.Add(transitionModeRow);


            foreach (Control control in UiControls)
            {
                control.Enabled = !MainView.MissionLocked;
            }
            return UiControls.ToArray();
        }
    }

    /// <summary>
    /// Altitude editor that can serve several selected waypoints at once.
    /// </summary>
    public static class UI_Waypoint
    {
        static public Control[] GenerateControls(int[] WaypointID, Utilities.Locationwp wp, ref LanguageProvider L)
        {
            List<Control> UiControls = new List<Control>();

            SingleRowButtonApplyCancel applyActionButton = new SingleRowButtonApplyCancel(L.GetResourceValue("Apply"), L.GetResourceValue("Cancel"),true,true) { Name = "ApplyButton", Visible = false };
            Control[] altitudeRowControls = SingleRowAltitudeControl.GenerateControls(WaypointID, wp, () =>
            {
                applyActionButton.Visible = true;
            }, ref L);
            SingleRowTextBox altitudeRow = altitudeRowControls[altitudeRowControls.Length - 1] as SingleRowTextBox;

            applyActionButton.OnApplyPressed += (s, e) =>
            {
                // The same altitude goes to every ID, then the mission is refreshed once using the
                // first ID; an empty array writes nothing.
                for (int i = 0; i < WaypointID.Length; i++) MainView.Mission.ModifyAltitude(WaypointID[i], (float)altitudeRow.Value, true);
                if (WaypointID.Length > 0) MainView.Mission.ForceMissionUpdate(WaypointID[0], Mission.Action.Modify);
                applyActionButton.Visible = false;
            };
            applyActionButton.OnCancelPressed += (s, e) =>
            {
                // Restores from the single wp passed in, even when several IDs are being edited.
                altitudeRow.Value = wp.alt;
                applyActionButton.Visible = false;
            };


            // Waypoint UI controls
            UiControls.Add(applyActionButton);
            UiControls.AddRange(altitudeRowControls);


            foreach (Control control in UiControls)
            {
                control.Enabled = !MainView.MissionLocked;
            }
            return UiControls.ToArray();
        }
    }
}

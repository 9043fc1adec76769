/*
 * Judges a set of bracketed photos and either builds an HTML exposure report or, before the next
 * step, records in the static excludedPhotosArr which photos may be left out. CheckablePhoto pairs
 * a photo with its checked state and its percentile array, computing the percentiles when missing.
 * analyseSourcePhotos walks the checked photos once to collect EXIF-based exposure values,
 * percentile extremes and exclusion candidates. It then judges spacing, setting changes, ISO,
 * highlight and shadow coverage, storing each finding under a fixed key. The report is produced
 * only when both coverage findings are non-null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Photomatix.Misc;

namespace AldeFen.Processing
{
	/// <summary>
	/// The constructor calls CalculateHistogramPercentile first when the photo has no percentile
	/// array, then keeps the photo's array.
	/// </summary>
	public class CheckablePhoto
	{
		public PhotoImage photo;
		public bool isChecked;
		public int[] pixelIntensityAtPerc;
		
		public CheckablePhoto(PhotoImage thephoto, bool ischecked)
		{
			isChecked=ischecked;
			photo=thephoto;
			if (photo.PixelIntensityAtPerc == null)
				photo.CalculateHistogramPercentile();
			pixelIntensityAtPerc = photo.PixelIntensityAtPerc;
		}
	}
	
	public class BracketedPhotosAnalyzer
	{
		/// <summary>
		/// Written only by analyseSourcePhotos when isGoingToStep2 is set. It holds one entry per
		/// checked photo in checked order: -1 for a kept photo, otherwise that photo's entry 4
		/// level. It is empty when nothing is checked.
		/// </summary>
		public static int[] excludedPhotosArr;
		
		// Two helper properties to build the top and bottom part of report HTML

		static string strHtmlStart
		{
			// Colours follow the UI skin. The result opens a style block and the body, which
			// strHtmlEnd closes.
			get
			{
				string strBgColor = RegistryAccess.UseLightUISkin ? "background-color: #fff; color: black; " : "background-color: #494949; color: #F2F2F2; ";
				
				string strFont = "padding-top: 0; margin-top:1px; padding-left: 4px; padding-right: 3px; font-size: .75em; font-family: tahoma, verdana; ";

				StringBuilder sb = new StringBuilder(string.Format("body {{ {0} {1} }}", strFont, strBgColor));
				sb.Append(" p {\tmargin:0; padding-bottom: 5pt;} ");
				sb.Append(" ul {margin:0; padding:0; padding-top: 4pt;} ");
				sb.Append(" ul.list li {padding-bottom: 9pt; padding-left: 0px; margin-left: 15px; margin-bottom: 0; list-style-position: outside; list-style-type: circle;} ");
				string strCss = sb.ToString();
				return string.Format("<head><style type='text/css'> {0} </style></head><body>", strCss);
			}
		}

		static string strHtmlEnd
		{
			get
			{
				return "</body></html>";
			}
		}

		/// <summary>
		/// Returns null after filling excludedPhotosArr when isGoingToStep2 is set, an empty string
		/// when there is nothing to report, and otherwise the HTML list.
		/// </summary>
		public static string analyseSourcePhotos(List<CheckablePhoto> allPhotos,bool isGoingToStep2)
		{
			int nphotos=allPhotos.Count;

			int nbChecked=0,i=0,x=0,g,h=0;
			for (i=0;i<nphotos;i++)
			{
				if (allPhotos[i].isChecked)
					nbChecked++;
			}
			// All per-photo arrays below are indexed by position among checked photos, not by
			// position in allPhotos.
			int n=nbChecked;
			Dictionary<string,string> recommendationsAndReports= new Dictionary<string,string>(5);
			string s=null;

			// Check pixelIntensityAtPerc for each photo:
			// is there underexposed?
			// is there overexposed?

			int minExposed=256,maxExposed=-1;

			// Indexes of the darkest and brightest images
			int indMostDark=-1;
			int indMostBright=-1;
			int[] pixels=null,p2;
			int compacchartwidth=0,compacchartwidth_tmp=0;
			int bluelevel_minpercentile=0,greenlevel_minpercentile=0;

			// Level of the photos that may be excluded (-1 when kept)
			int[] gapper=new int[n];
			// Every photo starts as kept.
			for (i=0;i<n;i++)
				gapper[i]=-1;
			// minDiffCompac holds the highest entry 4 level among exclusion candidates and
			// maxDiffCompac that photo's index; -1 means there is no candidate.
			int minDiffCompac=-1;
			int maxDiffCompac=-1;
			
			//Array for pixel size
			List<float> pixelsizetab=new List<float>();
			float pixelsize;
			
			// Percentile intensities of the checked photos
			List<int[]>liste_valeurs = new  List<int[]>();
			
			// Shutter, aperture and ISO of the first photo and of the current photo
			float exptime_init=0;
			float apertureh_init=0;
			float exptime=0;
			float apertureh_tmp=0;
			int iso_init=0;
			int iso=0;
			float underexp=0;
			// Flags telling whether shutter, aperture or ISO changed
			bool exptimebool=false,aperturehbool=false,isobool=false;
						
			h=0;
			i=0;
			// h advances only for checked photos, which gives the checked-order index used
			// everywhere below.
			while(i<nphotos)
			{
				CheckablePhoto chkP;
				chkP=allPhotos[i];
				if (chkP!=null && chkP.isChecked)
				{
					int[] exifBuffer=chkP.photo.ExifBuffer;
					
					// analyze exif
					if (exifBuffer != null && exifBuffer.Length > 0)
					{
						// Shutter is entries 0 over 1 (1/250 gives 0.004), aperture is entries 2
						// over 3, and ISO is entry 5. A zero denominator keeps the previous
						// photo's value.
						if (exifBuffer[1] > 0)
						{
							exptime = ((float)exifBuffer[0] / (float)exifBuffer[1]);
						}
						if (exifBuffer[3] > 0)
						{
							apertureh_tmp = ((float)exifBuffer[2] / (float)exifBuffer[3]);
						}
						iso = exifBuffer[5];
						// Detect changes of shutter, aperture or ISO
						if (pixelsizetab.Count>= 1)
						{
							if (exptime != exptime_init) exptimebool = true;
							if (apertureh_tmp != apertureh_init) aperturehbool = true;
							if (iso != iso_init) isobool = true;
						}
						else {
							exptime_init = exptime;
							apertureh_init = apertureh_tmp;
							iso_init = iso;
						}	

						// A relative exposure value is formed as the aperture squared divided by
						// the shutter time, divided by the ISO (against 100) when present. For
						// example, f/8 at 1/125 s gives 64 / 0.008 = 8000.
						if (exifBuffer[1]>0 && exifBuffer[3]>0 && exptime>0)
						{
							// Calculate pixel size based on data stored in Exif
							pixelsize=apertureh_tmp*apertureh_tmp / exptime;
							// ISO scales the value against 100, so 8000 at ISO 400 becomes 2000.
							if (exifBuffer[5] > 0)
								pixelsize = (float)(pixelsize * 100f / exifBuffer[5]);
							pixelsizetab.Add(pixelsize);
						}
					} //end analyze exif                                           
					liste_valeurs.Add(chkP.pixelIntensityAtPerc);
					
					pixels=chkP.pixelIntensityAtPerc;
					// Entry 2 tracks the darkest and brightest photos. Strict comparisons keep the
					// first photo on ties, and the ties are settled after the loop.
					x=pixels[2];
					if (x<minExposed)
					{
						minExposed=x;
						indMostDark=h;
					}
					if (x>maxExposed)
					{
						maxExposed=x;
						indMostBright=h;
					}
					bluelevel_minpercentile=pixels[3];
					greenlevel_minpercentile=pixels[4];
					
					// A photo with entry 4 below 120 and entry 3 below 60 becomes an exclusion
					// candidate. Among candidates, the one with the highest entry 4 wins, and the
					// first one on ties.
					if (greenlevel_minpercentile<120 && bluelevel_minpercentile<60)
					{
						gapper[h]=greenlevel_minpercentile;
						if (greenlevel_minpercentile > minDiffCompac)
						{
							maxDiffCompac=h;
							minDiffCompac=greenlevel_minpercentile;
						}
					}
					h++;
				}
				i++;
			}
			
			
			//=========================
			//==  ANALYSE of files  ===
			//=========================
			
			if (liste_valeurs.Count!=n) return "";
			// With nothing checked, the next step gets an empty exclusion array.
			if (n==0)
			{
				if (isGoingToStep2) { excludedPhotosArr=new int[0]; return null; }
				return "";
			}
			
			// The EXIF checks run only when every checked photo gave a pixel size and there are at
			// least two.
			if (pixelsizetab!=null && pixelsizetab.Count==n && n > 1)
			{
				//Array for sorting
				float[] fArr = new float[n];
				int[] iArr= new int[n];
				
				if (fArr!=null && iArr!=null)
				{
					for (i=0;i<n;i++)  fArr[i]=pixelsizetab[i];
					
					// iArr is read as the indices of fArr in ascending order: iArr[0] is the
					// smallest pixel size and iArr[n-1] the largest.
					InteropPM.fClassementCroissant(n,fArr,iArr);
					float maxpixelsize  = pixelsizetab[iArr[n-1]];
					
					pixels=(int[])liste_valeurs[iArr[n-1]];
					compacchartwidth=pixels[4];
					if (compacchartwidth<1)
						compacchartwidth=1;
					float expsmax = (float)compacchartwidth * maxpixelsize;
					
					pixels=(int[])liste_valeurs[iArr[0]];
					compacchartwidth=pixels[1];
					if (compacchartwidth<1)
						compacchartwidth=1;
					float minpixelsize = pixelsizetab[iArr[0]];
					float expsmin = (float)compacchartwidth *  minpixelsize;
					
					if (expsmin > 0 && expsmax > 0) underexp=(float)Math.Log((double)(expsmax/expsmin),2);
					
					float difEvp=0f,difEv2p=minpixelsize,difEvSum=0f,difEv=0f;
					int egal=0;	
					
					// Sum the ratios of pixel size between 2 consecutive pictures
					for (g=1;g<n;g++)
					{
						difEvp=pixelsizetab[iArr[g]];
						if (difEvp==difEv2p)
							egal++;
						else if (difEv2p>0)
							difEvSum+=difEvp/difEv2p;
						difEv2p=difEvp;
					}
					
					//=========== REPORT ==============		
					//This analyse is the difference between all 2 consecutive pictures
					if (n==nphotos)
					{
						// This is the log2 of the mean step; the example gives 8/(4-1-1)=4, which
						// is 2 EV and raises no finding. It runs only when every photo is checked.
						difEv=difEvSum/(n-egal-1);
						difEv=(float)Math.Log((double)difEv,2);
						s=null;
						if (difEv>2.5)
							s=LocalText.TextExposureReportSpacingTooLarge;
						if (difEv<0.6 && nphotos>=5)
							s=LocalText.TextExposureReportSpacingTooNarrow;
						if (s!=null) recommendationsAndReports["RecommendationSpacing"]=s;
					}
					//=========== END REPORT ==============
				}

				// Analyse for aperture/ISO changes
				s=null;
				// An aperture change takes priority over an ISO change.
				if (aperturehbool) s=LocalText.TextExposureReportApertureChanged;
				else if (isobool) s=LocalText.TextExposureReportIsoChanged;
				if (s!=null)
					recommendationsAndReports["RecommendationShootingMode"]=s;
				
				//Analyse for min ISO
				if (!isobool && iso_init>800)
				{
					s=LocalText.TextExposureReportIsoTooHigh;
					recommendationsAndReports["RecommendationISO"]=string.Format(s,iso_init);
				}
			}//PixelSize

				
			//The Analyse may be wrong but the sort always work
			for (i=0;i<n;i++)
			{
				pixels=(int[])liste_valeurs[i];
				x=pixels[2];
				greenlevel_minpercentile=pixels[4];
				compacchartwidth_tmp=pixels[1];
				
				if (x==minExposed && i!=indMostDark)
				{
					p2=(int[])liste_valeurs[indMostDark];
					if (greenlevel_minpercentile<p2[4]) indMostDark=i;
				}
				if (x==maxExposed && i!=indMostBright)
				{
					p2=(int[])liste_valeurs[indMostBright];
					if (compacchartwidth_tmp>p2[1]) indMostBright=i;
				}
			}

			//Analyse OVER
			p2=(int[])liste_valeurs[indMostBright];
			compacchartwidth_tmp=p2[1];
			int k;
			// The brightest photo's entry 1 grades highlights: above 25 gives 1, 1 to 25 gives -1
			// (10 gives -1), and 0 or less gives -2.
			if (compacchartwidth_tmp>25)
				k=1;
			else if (compacchartwidth_tmp > 0) k= -1;
			else k= -2;

			//Analyse UNDER
			pixels=(int[])liste_valeurs[indMostDark];
			bluelevel_minpercentile=pixels[3];
			greenlevel_minpercentile=pixels[4];

			// x is reused to grade shadows from the darkest photo: entry 4 below 250 gives 1,
			// otherwise entry 3 below 255 gives -1, otherwise -2.
			if (greenlevel_minpercentile < 250)
				x = 1;
			else if (bluelevel_minpercentile < 255) x = -1;
				else x = -2;

			// True when ISO never changed and stayed below 400, which selects the ISO wording in
			// the hints.
			bool isisovalue=(!isobool && iso_init < 400);

			// Every k value sets s, so ReportCoverHL and ReportCoverSH are always assigned.
			switch (k)
			{
				case 1:
					s=LocalText.TextExposureReportMostOverGood;
					break;
				case -1:
					s=LocalText.TextExposureReportMostOverNotDarkEnough;
					s=string.Format("{0}<p style='padding-top: 3px; padding-bottom: 0; margin-bottom: 0;'>{1}</p>",
						s,
						isisovalue ? LocalText.TextExposureReportIfTooDarkOrISO400 : LocalText.TextExposureReportIfTooDarkAddMore);
					break;
				case -2:
					s=LocalText.TextExposureReportMostOverMayNotCover;
					s=string.Format("{0}<p style='padding-top: 3px; padding-bottom: 0; margin-bottom: 0;'>{1}</p>",
						s,
						isisovalue ? LocalText.TextExposureReportIncreaseISO : LocalText.TextExposureReportBetterAddOver);
					break;
			}
			recommendationsAndReports["ReportCoverHL"]=s;

			switch(x)
			{
				case 1:
					s=LocalText.TextExposureReportMostUnderGood;
					break;
				case -1:
					s=LocalText.TextExposureReportMostUnderNotLightEnough;
					break;
				case -2:
					s=LocalText.TextExposureReportBrightNotCovered;
					break;
			}
			recommendationsAndReports["ReportCoverSH"]=s;

			//Analyse TOO DARK or ARCHIVE
			if(maxDiffCompac>=0)
			{
				bool is_not_too_dark=false;
				bool is_not_archive=false;
				bool show_too_dark=false;
				
				i=0;
				while (i<n)
				{
					if (gapper[i]==-1)
					{
						p2=(int[])liste_valeurs[i];
						bluelevel_minpercentile=p2[3];
						greenlevel_minpercentile=p2[4];
						// Not too dark
						if (greenlevel_minpercentile<250)
						{
							is_not_too_dark=true;
							break;
						}
						if (bluelevel_minpercentile<250)
							is_not_archive=true;
					}
					i++;
				}

				// If some kept photo is not too dark, nothing is added. If only not archive holds,
				// the too-dark text is shown. If neither holds, a top candidate level above 60
				// puts that photo back (-1) and adds ReportTooDark; otherwise the too-dark text is
				// shown.
				if (is_not_too_dark || is_not_archive)
				{
					if (!is_not_too_dark)
						show_too_dark=true;
				}
				else
				{
					greenlevel_minpercentile = gapper[maxDiffCompac];
					if (greenlevel_minpercentile > 60)
					{
						gapper[maxDiffCompac]=-1;
						s= (maxDiffCompac==indMostDark) ?
							LocalText.TextExposureReportUnderQuiteDarkSingle 
							: LocalText.TextExposureReportUnderQuiteDarkMulti;

						recommendationsAndReports["ReportTooDark"]=s;
					}
					else
						show_too_dark=true;
				}

				if (show_too_dark)
					{
						s=(maxDiffCompac==indMostDark) ?
							LocalText.TextExposureReportUnderTooDarkSingle 
							: LocalText.TextExposureReportUnderTooDarkMulti;

						// The too-dark text replaces the highlight coverage finding.
						recommendationsAndReports["ReportCoverHL"]=s;
					}
			}

			// When going to the next step, only the excluded photos are needed
			if (isGoingToStep2)
			{
				// Copies the candidate levels, including any photo put back above.
				excludedPhotosArr=new int[n];
				for (i=0;i<n;i++)
					excludedPhotosArr[i]=gapper[i];
				return null;
			}
			if (recommendationsAndReports.Count<1)
				return "";

			bool contains1=recommendationsAndReports.ContainsKey("ReportCoverSH") && recommendationsAndReports["ReportCoverSH"]!=null;
			bool contains2=recommendationsAndReports.ContainsKey("ReportCoverHL") && recommendationsAndReports["ReportCoverHL"]!=null;
			if (contains1 && contains2)
			{
				// Findings appear in a fixed order: shadows, highlights, too dark, spacing,
				// shooting mode, ISO.
				var strFirst= string.Format("<p style='padding-top: 10px;'>{0}</p><ul class='list'>", LocalText.TextExposureReportFirstSentence);
				StringBuilder strRes = new StringBuilder(string.Format("{0} {1}", strHtmlStart, strFirst));
				if (recommendationsAndReports.ContainsKey("ReportCoverSH"))
				{
					s=recommendationsAndReports["ReportCoverSH"];
					if (s!=null)
						strRes.AppendFormat("<li>{0}</li>", s);
				}
				if (recommendationsAndReports.ContainsKey("ReportCoverHL"))
				{
					s=recommendationsAndReports["ReportCoverHL"];
					if (s!=null)
						strRes.AppendFormat("<li>{0}</li>", s);
				}
				if (recommendationsAndReports.ContainsKey("ReportTooDark"))
				{
					s=recommendationsAndReports["ReportTooDark"];
					if (s!=null)
						strRes.AppendFormat("<li>{0}</li>", s);
				}
				if (recommendationsAndReports.ContainsKey("RecommendationSpacing"))
				{
					s=recommendationsAndReports["RecommendationSpacing"];
					if (s!=null)
						strRes.AppendFormat("<li>{0}</li>", s);
				}
				if (recommendationsAndReports.ContainsKey("RecommendationShootingMode"))
				{
					s=recommendationsAndReports["RecommendationShootingMode"];
					if (s!=null)
						strRes.AppendFormat("<li>{0}</li>", s);
				}
				if (recommendationsAndReports.ContainsKey("RecommendationISO"))
				{
					s=recommendationsAndReports["RecommendationISO"];
					if (s!=null)
						strRes.AppendFormat("<li>{0}</li>", s);
				}

				strRes.Append("</ul>");
				strRes.Append(strHtmlEnd);

				string strReport = strRes.ToString();
				return strReport;
			}
			else
				return "";
		}
	}
}

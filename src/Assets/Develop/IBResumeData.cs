/*
 * Loads resume choices from a CSV into CIBResumeData records holding difficulty, cash, hp, ap, dp
 * and five points values. Their display texts are looked up by resume number in CCSVDictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CIBResumeData {
	////////////////////////////////////////////////////////////////////
	// instance member
	public int			no;			// resume_no
	public int			cash;
	public int			hp;
	public int			ap;
	public int			dp;
	public int			diff;
	public int[]		points		= new int[5];
	public CIBResumeData( int resume_no, int difficulty, int add_cash, int add_hp, int add_ap, int add_dp, int[] add_points ){
		no = resume_no;
		diff = difficulty;
		cash = add_cash;
		hp = add_hp;
		ap = add_ap;
		dp = add_dp;
		// Stores the given array itself, replacing the five-element array from the field
		// initializer.
		points = add_points;
	}

	public string	name(){ 
		// Keys are built from no, e.g. no 3 gives resume_3_name.
		return csvdictionary.CCSVDictionary.value( String.Format( "resume_{0}_name", no ) );
	}
	public string	outline(){
		return csvdictionary.CCSVDictionary.value( String.Format( "resume_{0}_outline", no ) );
	}
	public string	bonus_text(){
		return csvdictionary.CCSVDictionary.value( String.Format( "resume_{0}_bonus", no ) );
	}
}

public class CIBResumeDataManager {
	private List<CIBResumeData>	resumes = new List<CIBResumeData>();
	public CIBResumeDataManager(){
	}
	public void init( string csv_resume ){
		csv.CCSVReader csvreader = new csv.CCSVReader();
		csvreader.load_csv( csv_resume );
		resumes.Clear();
		for( int row = 0; row < csvreader.num_row(); row ++ ){
			int no = csvreader.si_cell( 0, row );
			// Rows whose first cell reads as 0 are skipped and get no list position.
			if( 0 == no ){ continue; }
			// Columns 0–5 give number, difficulty, cash, hp, ap and dp; columns 6–10 fill points.
			resumes.Add( new CIBResumeData(
				csvreader.si_cell( 0, row ),
				csvreader.si_cell( 1, row ),
				csvreader.si_cell( 2, row ),
				csvreader.si_cell( 3, row ),
				csvreader.si_cell( 4, row ),
				csvreader.si_cell( 5, row ),
				new int[]{
					csvreader.si_cell( 6, row ),
					csvreader.si_cell( 7, row ),
					csvreader.si_cell( 8, row ),
					csvreader.si_cell( 9, row ),
					csvreader.si_cell( 10, row ),
				} ) );
		}
	}	
	public int	num_resume(){ return resumes.Count; }
	/// <summary>
	/// index is the position among kept rows, not the resume number.
	/// </summary>
	public CIBResumeData	resume( int index ){ return resumes[index]; }
}

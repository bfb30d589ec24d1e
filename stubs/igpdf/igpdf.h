// igpdf.h - shared declarations of the IGPDF19nu stand-in (stubs/igpdf).
//
// This is NOT the vendor's native PDF engine (IGPDF19nu.dll), which cannot be had.
// It is a small replacement that exports the C entry points the managed library calls
// and hands the real work on to qpdf (documents, pages, outlines, COS objects),
// poppler-cpp (rendering) and Ghostscript (PostScript to PDF).
#pragma once

#include <qpdf/QPDF.hh>
#include <qpdf/QPDFObjectHandle.hh>
#include <memory>
#include <mutex>
#include <string>
#include <vector>

#define IG_EXPORT extern "C" __attribute__((visibility("default")))

typedef int32_t ASFixed; // 16.16

struct IGFixedRect { ASFixed left, top, right, bottom; };
struct IGFixedMatrix { ASFixed a, b, c, d, h, v; };
struct IGRect { intptr_t left, top, right, bottom; };
struct IGDoubleRect { double left, top, right, bottom; };
struct IGDeviceNBasic { int32_t space; int32_t value[4]; };

namespace poppler { class document; }

// A document: the bytes it was read from (kept alive for qpdf and poppler), the QPDF,
// and poppler's copy of it, rebuilt from qpdf when the document was edited.
struct DocState
{
	std::string bytes;
	std::shared_ptr<QPDF> qpdf;
	std::shared_ptr<poppler::document> rendered;
	bool dirty = false;
	~DocState();
};

typedef std::shared_ptr<DocState> DocPtr;

// Every handle given to C# is one of these small wrappers; deleting it never frees
// what the document still holds.
struct DocHandle { DocPtr doc; };
struct CosHandle { DocPtr doc; QPDFObjectHandle obj; };
struct PageHandle { DocPtr doc; QPDFObjectHandle page; };
struct BookmarkHandle { DocPtr doc; QPDFObjectHandle item; }; // item = /Outlines dictionary for the root
struct ActionHandle { DocPtr doc; QPDFObjectHandle dict; };
struct DestHandle { DocPtr doc; QPDFObjectHandle dest; };

// One process-wide recursive mutex, taken by every export.
std::recursive_mutex& ig_mutex();
#define IG_LOCK std::lock_guard<std::recursive_mutex> ig_lock_(ig_mutex())

// The calling thread's last error, read by CPDFBase_GetErrorStatus.
void ig_set_error(int code, const std::string& message);
void ig_clear_error();

// Out-string rule: copy min(needed, size) bytes cut back to a UTF-8 boundary, NUL-terminate;
// returns the needed byte count (without NUL). buf may be NULL.
int ig_out_string(const std::string& text, char* buf, int size);
// malloc'ed copy for [return: MarshalAs(LPStr)].
char* ig_malloc_string(const std::string& text);

// Atoms: interned texts, ids from 1; 0 and -1 are "none".
void* ig_atom(const std::string& text);
std::string ig_atom_text(void* atom);

// Fixed-point helpers.
ASFixed ig_to_fixed(double value);
double ig_from_fixed(ASFixed value);

// A '\' in a path is taken as '/'.
std::string ig_path(const char* path);

// Marks the document edited: its poppler copy is rebuilt before the next rendering.
void ig_touch(const DocPtr& doc);

// Creates a COS wrapper (used by actions and bookmarks too).
CosHandle* ig_cos(const DocPtr& doc, QPDFObjectHandle obj);

// Wraps a C++ body so that no exception leaves an export.
#define IG_TRY try
#define IG_CATCH(ret) \
	catch (std::exception& e) { ig_set_error(-1, e.what()); return ret; } \
	catch (...) { ig_set_error(-1, "unknown error"); return ret; }
#define IG_CATCH_VOID \
	catch (std::exception& e) { ig_set_error(-1, e.what()); } \
	catch (...) { ig_set_error(-1, "unknown error"); }

// Default graphic state (CPDEGeneral_GetDefaultGState); 176 bytes on LP64 like the C# class.
struct IGGraphicStateData
{
	void* fillColorSpace; int32_t fillColor[8];
	void* strokeColorSpace; int32_t strokeColor[8];
	ASFixed dashPhase; int32_t dashCount; ASFixed dashes[11];
	ASFixed lineWidth, miterLimit, flatness; int32_t lineCap, lineJoin;
	void* renderIntent; void* extGState; uint32_t wasSetFlags;
};
